// Stand-in for XNA Framework 3.1 (not served by any registry): Viewport (in 3.1 it lives in Graphics).
namespace Microsoft.Xna.Framework.Graphics
{
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        public float AspectRatio => Width != 0 && Height != 0 ? (float)Width / Height : 0f;
        // On Windows the whole viewport is title safe.
        public Rectangle TitleSafeArea => new Rectangle(X, Y, Width, Height);

        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector4 v = Vector4.Transform(new Vector4(source, 1f), world * view * projection);
            v.X /= v.W; v.Y /= v.W; v.Z /= v.W;
            return new Vector3((v.X + 1f) * 0.5f * Width + X, (1f - v.Y) * 0.5f * Height + Y, v.Z * (MaxDepth - MinDepth) + MinDepth);
        }
    }
}
