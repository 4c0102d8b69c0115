// Stand-in for XNA Framework 3.1 (not served by any registry): GraphicsDeviceManager and its device-settings event arguments.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            if (game == null) throw new ArgumentNullException(nameof(game));
            game.graphicsDeviceManager = this;
        }

        public int PreferredBackBufferWidth { get; set; } = 800;
        public int PreferredBackBufferHeight { get; set; } = 600;
        public GraphicsDevice GraphicsDevice { get; private set; }

        internal void CreateDevice() { GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight); }
    }

    public class GraphicsDeviceInformation
    {
        public PresentationParameters PresentationParameters { get; set; } = new PresentationParameters();
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public GraphicsDeviceInformation GraphicsDeviceInformation { get; } = new GraphicsDeviceInformation();
    }
}
