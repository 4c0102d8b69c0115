// Stand-in for XNA Framework 3.1 (not served by any registry): GameComponent and GameComponentCollection.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public class GameComponent
    {
        /// <summary>
        /// The game argument is dropped; XNA's GameComponent keeps it in its Game property.
        /// </summary>
        public GameComponent(Game game) { }
        public bool Enabled { get; set; } = true;
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
    }

    public class GameComponentCollection
    {
        readonly List<GameComponent> items = new List<GameComponent>();
        bool initialized;
        internal GameComponentCollection() { }

        internal int Count { get { return items.Count; } }
        internal GameComponent this[int index] { get { return items[index]; } }

        public void Add(GameComponent component)
        {
            items.Add(component);
            if (initialized) component.Initialize();
        }

        internal void InitializeAll()
        {
            initialized = true;
            for (int i = 0; i < items.Count; i++) items[i].Initialize();
        }
    }
}
