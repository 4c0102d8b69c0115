// Stand-in for XNA Framework 3.1 (not served by any registry): blank textures, render targets and depth buffers.
namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture
    {
        protected Texture(string name) { Name = name; }
        public string Name { get; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D(string name, int width, int height) : base(name) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public class TextureCube : Texture
    {
        internal TextureCube(string name) : base(name) { }
    }

    public class RenderTarget2D : System.IDisposable
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            Width = width; Height = height; texture = new Texture2D(null, width, height);
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality) : this(graphicsDevice, width, height, numberLevels, format) { }

        public int Width { get; }
        public int Height { get; }
        public Texture2D GetTexture() { return texture; }
        public void Dispose() { }
    }

    public class DepthStencilBuffer
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format) { }
    }
}
