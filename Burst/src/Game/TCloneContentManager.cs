/*
 * Loads assets through ReadAsset instead of the base Load, so each call reads a fresh instance
 * from the content files rather than returning the cached shared one. The asset is also not
 * recorded for disposal by this manager.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Burst.Game
{
    /// <summary>
    /// ContentManager that will never disposed its loaded assets
    /// </summary>
    public class TCloneContentManager : ContentManager
    {
        #region Constructors

        public TCloneContentManager(IServiceProvider serviceProvider) :
            base(serviceProvider)
        { }

        public TCloneContentManager(IServiceProvider serviceProvider, string rootDir) :
            base(serviceProvider, rootDir)
        { }
        #endregion

        #region Methods

        public override T Load<T>(string assetName)
        {
            return base.ReadAsset<T>(assetName, null);
        }
        #endregion
    }
}
