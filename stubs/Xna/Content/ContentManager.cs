// Stand-in for XNA Framework 3.1 (not served by any registry): ContentManager handing back blank placeholder assets, one per name until Unload.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty) { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            if (serviceProvider == null) throw new ArgumentNullException(nameof(serviceProvider));
            RootDirectory = rootDirectory ?? throw new ArgumentNullException(nameof(rootDirectory));
        }

        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            if (loaded.TryGetValue(assetName, out object asset) && asset is T cached) return cached;
            T created = ReadAsset<T>(assetName, null);
            loaded[assetName] = created;
            return created;
        }

        /// <summary>
        /// Builds a blank placeholder of the requested type instead of reading a compiled asset
        /// file under RootDirectory as XNA does, and throws NotSupportedException for any other
        /// type.
        /// </summary>
        protected T ReadAsset<T>(string assetName, Action<IDisposable> recordDisposableObject)
        {
            if (string.IsNullOrEmpty(assetName)) throw new ArgumentNullException(nameof(assetName));
            Type t = typeof(T);
            object asset;
            if (t == typeof(Texture2D) || t == typeof(Texture)) asset = new Texture2D(assetName, 64, 64);
            else if (t == typeof(TextureCube)) asset = new TextureCube(assetName);
            else if (t == typeof(SpriteFont)) asset = new SpriteFont();
            else if (t == typeof(Effect)) asset = new Effect();
            else if (t == typeof(Model)) asset = new Model();
            else if (t == typeof(Song)) asset = new Song(assetName);
            else throw new NotSupportedException("The stand-in has no placeholder for " + t.Name + " (asset " + assetName + ").");
            return (T)asset;
        }

        /// <summary>
        /// Only forgets the cache here; XNA's Unload also disposes the assets it loaded.
        /// </summary>
        public virtual void Unload() { loaded.Clear(); }
    }
}
