// Stand-in for XNA Framework 3.1 (not served by any registry): Vector3.
using System;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }
        public Vector3(Vector2 xy, float z) { X = xy.X; Y = xy.Y; Z = z; }

        public static Vector3 Zero => new Vector3();
        public static Vector3 One => new Vector3(1f);
        public static Vector3 Up => new Vector3(0, 1, 0);
        public static Vector3 Down => new Vector3(0, -1, 0);
        public static Vector3 Right => new Vector3(1, 0, 0);
        public static Vector3 Left => new Vector3(-1, 0, 0);
        public static Vector3 Forward => new Vector3(0, 0, -1);
        public static Vector3 Backward => new Vector3(0, 0, 1);

        internal SN.Vector3 N => new SN.Vector3(X, Y, Z);
        internal static Vector3 F(SN.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public float LengthSquared() => N.LengthSquared();
        public void Normalize() => this = F(SN.Vector3.Normalize(N));
        public static void Cross(ref Vector3 a, ref Vector3 b, out Vector3 result) => result = F(SN.Vector3.Cross(a.N, b.N));
        public static Vector3 Transform(Vector3 v, Matrix m) => F(SN.Vector3.Transform(v.N, m.N));
        public static Vector3 TransformNormal(Vector3 v, Matrix m) => F(SN.Vector3.TransformNormal(v.N, m.N));

        public static Vector3 operator +(Vector3 a, Vector3 b) => F(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => F(a.N - b.N);
        public static Vector3 operator -(Vector3 a) => F(-a.N);
        public static Vector3 operator *(Vector3 a, Vector3 b) => F(a.N * b.N);
        public static Vector3 operator *(Vector3 a, float s) => F(a.N * s);
        public static Vector3 operator *(float s, Vector3 a) => F(a.N * s);
        public static Vector3 operator /(Vector3 a, float s) => F(a.N / s);
        public static bool operator ==(Vector3 a, Vector3 b) => a.N == b.N;
        public static bool operator !=(Vector3 a, Vector3 b) => a.N != b.N;
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    }
}
