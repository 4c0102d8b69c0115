// Stand-in for XNA Framework 3.1 (not served by any registry): Vector4.
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(Vector3 xyz, float w) { X = xyz.X; Y = xyz.Y; Z = xyz.Z; W = w; }

        public static Vector4 Zero => new Vector4();
        public static Vector4 One => new Vector4(1, 1, 1, 1);

        /// <summary>
        /// Internal in this stub, unlike XNA, where Vector4.Transform is public.
        /// </summary>
        internal static Vector4 Transform(Vector4 v, Matrix m)
        {
            SN.Vector4 r = SN.Vector4.Transform(new SN.Vector4(v.X, v.Y, v.Z, v.W), m.N);
            return new Vector4(r.X, r.Y, r.Z, r.W);
        }
    }
}
