// Stand-in for XNA Framework 3.1 (not served by any registry): Quaternion.
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Quaternion
    {
        public float X, Y, Z, W;

        internal SN.Quaternion N => new SN.Quaternion(X, Y, Z, W);
        internal static Quaternion F(SN.Quaternion q) => new Quaternion { X = q.X, Y = q.Y, Z = q.Z, W = q.W };

        public static Quaternion Identity => F(SN.Quaternion.Identity);
        public static Quaternion CreateFromRotationMatrix(Matrix m) => F(SN.Quaternion.CreateFromRotationMatrix(m.N));

        public static Quaternion operator *(Quaternion a, Quaternion b) => F(a.N * b.N);
    }
}
