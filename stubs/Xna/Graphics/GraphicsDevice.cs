// Stand-in for XNA Framework 3.1 (not served by any registry): the graphics device, which keeps the states set on it and draws nothing.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        /// <summary>
        /// Not an XNA member; BeginFrame empties it each stub frame, and none of this class's draw
        /// methods add to it.
        /// </summary>
        public readonly List<SpriteDraw> Draws = new List<SpriteDraw>();

        internal GraphicsDevice(int width, int height)
        {
            PresentationParameters = new PresentationParameters { BackBufferWidth = width, BackBufferHeight = height };
            Viewport = new Viewport { Width = width, Height = height, MinDepth = 0, MaxDepth = 1 };
            DepthStencilBuffer = new DepthStencilBuffer(this, width, height, DepthFormat.Depth24);
            for (int i = 0; i < SamplerStates.Length; i++) SamplerStates[i] = new SamplerState();
            for (int i = 0; i < Vertices.Length; i++) Vertices[i] = new VertexStream();
        }

        internal void BeginFrame() { Draws.Clear(); }

        public PresentationParameters PresentationParameters { get; }
        public DisplayMode DisplayMode => GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
        public RenderState RenderState { get; } = new RenderState();
        public SamplerState[] SamplerStates { get; } = new SamplerState[16];
        public VertexStream[] Vertices { get; } = new VertexStream[16];
        public Viewport Viewport { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }

        /// <summary>
        /// This method, both Clear overloads and the draw calls below do nothing; XNA sets the
        /// target, clears and renders on the GPU.
        /// </summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) { }
        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
            short[] indexData, int indexOffset, int primitiveCount) where T : struct { }
    }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public bool StencilEnable { get; set; }
        public bool PointSpriteEnable { get; set; }
        public bool SeparateAlphaBlendEnabled { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }
        public CullMode CullMode { get; set; }
        public BlendFunction BlendFunction { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
    }

    public class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
    }

    public class VertexStream
    {
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride) { }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
        public int FullScreenRefreshRateInHz { get; set; }
        public bool IsFullScreen { get; set; }
    }

    public class DisplayMode
    {
        internal DisplayMode(int width, int height, int refreshRate) { Width = width; Height = height; RefreshRate = refreshRate; }
        public int Width { get; }
        public int Height { get; }
        public int RefreshRate { get; }
        public SurfaceFormat Format => SurfaceFormat.Color;
    }

    public class GraphicsAdapter
    {
        private GraphicsAdapter() { }
        public static GraphicsAdapter DefaultAdapter { get; } = new GraphicsAdapter();
        /// <summary>
        /// Fixed at 1280 by 720 at 60 Hz; XNA reports the adapter's actual current mode.
        /// </summary>
        public DisplayMode CurrentDisplayMode { get; } = new DisplayMode(1280, 720, 60);
        /// <summary>
        /// Always true; XNA asks the hardware whether the format and usage are supported.
        /// </summary>
        public bool CheckDeviceFormat(DeviceType deviceType, SurfaceFormat adapterFormat, TextureUsage usage,
            QueryUsages queryUsages, ResourceType resourceType, SurfaceFormat checkFormat) { return true; }
    }
}
