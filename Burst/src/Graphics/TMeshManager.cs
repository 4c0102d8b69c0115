/*
 * Caches models by asset name: GetModel asks the ContentManager only for names not yet in the
 * dictionary, and afterwards returns the stored Model.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.Graphics
{
    /// <summary>
    /// Loads each model once by asset name and keeps it.
    /// </summary>
    public class TMeshManager
    {
        private ContentManager mContentManager;
        private Dictionary<string, Model> mModelMap = new Dictionary<string, Model>();

        public TMeshManager(ContentManager contentManager)
        {
            mContentManager = contentManager;
        }

        public Model GetModel(string fileID)
        {
            Model model;
            // Keys use the dictionary's default ordinal, case-sensitive comparer, so names that
            // differ only in case load separately; a null name throws.
            if (!mModelMap.TryGetValue(fileID, out model))
            {
                model = mContentManager.Load<Model>(fileID);
                mModelMap.Add(fileID, model);
            }
            return model;
        }
    }
}
