// Stand-in for XNA Framework 3.1 (not served by any registry): Vector2.
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = Y = value; }

        public static Vector2 Zero => new Vector2();
        public static Vector2 One => new Vector2(1f);

        internal SN.Vector2 N => new SN.Vector2(X, Y);

        public float LengthSquared() => N.LengthSquared();
        public void Normalize() { SN.Vector2 v = SN.Vector2.Normalize(N); X = v.X; Y = v.Y; }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.X, -a.Y);
        public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.X * s, a.Y * s);
        public static Vector2 operator /(Vector2 a, float s) => new Vector2(a.X / s, a.Y / s);
    }
}
