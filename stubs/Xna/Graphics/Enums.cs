// Stand-in for XNA Framework 3.1 (not served by any registry): graphics enumerations (only the values the code uses).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Each enum holds only some of XNA's members, so code using a member missing here does not
    /// compile against the stub even though XNA has it.
    /// </summary>
    public enum Blend { One, SourceAlpha, InverseSourceAlpha }
    public enum BlendFunction { Add, Max }
    public enum CompareFunction { Greater }
    public enum CullMode { CullCounterClockwiseFace }
    public enum PrimitiveType { PointList, TriangleList }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2 }
    public enum SurfaceFormat { Color, Single }
    public enum DepthFormat { Depth24 }
    public enum MultiSampleType { None }
    public enum DeviceType { Hardware }
    public enum TextureUsage { None }
    public enum QueryUsages { None }
    public enum ResourceType { RenderTarget }
    public enum TextureAddressMode { Wrap, Clamp }
    public enum SaveStateMode { None, SaveState }
    public enum SpriteBlendMode { AlphaBlend }
    public enum SpriteSortMode { Deferred, Immediate }
    public enum SpriteEffects { None }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, Normal, Color, TextureCoordinate, PointSize }
}
