// Stand-in for XNA Framework 3.1 (not served by any registry): Matrix (row vectors, right-handed, as System.Numerics).
using System.Runtime.CompilerServices;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        internal SN.Matrix4x4 N => Unsafe.BitCast<Matrix, SN.Matrix4x4>(this);
        internal static Matrix F(SN.Matrix4x4 m) => Unsafe.BitCast<SN.Matrix4x4, Matrix>(m);

        public static Matrix Identity => F(SN.Matrix4x4.Identity);

        public Vector3 Translation { get => new Vector3(M41, M42, M43); set { M41 = value.X; M42 = value.Y; M43 = value.Z; } }
        public Vector3 Forward => new Vector3(-M31, -M32, -M33);

        public static Matrix CreateTranslation(Vector3 p) => F(SN.Matrix4x4.CreateTranslation(p.N));
        public static Matrix CreateScale(Vector3 s) => F(SN.Matrix4x4.CreateScale(s.N));
        public static Matrix CreateFromQuaternion(Quaternion q) => F(SN.Matrix4x4.CreateFromQuaternion(q.N));
        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up) => F(SN.Matrix4x4.CreateLookAt(position.N, target.N, up.N));
        public static void CreateLookAt(ref Vector3 position, ref Vector3 target, ref Vector3 up, out Matrix result) => result = CreateLookAt(position, target, up);
        public static Matrix CreatePerspectiveFieldOfView(float fov, float aspect, float near, float far) => F(SN.Matrix4x4.CreatePerspectiveFieldOfView(fov, aspect, near, far));
        public static void CreatePerspectiveFieldOfView(float fov, float aspect, float near, float far, out Matrix result) => result = CreatePerspectiveFieldOfView(fov, aspect, near, far);
        public static void CreatePerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far, out Matrix result) =>
            result = F(SN.Matrix4x4.CreatePerspectiveOffCenter(left, right, bottom, top, near, far));
        public static Matrix CreateOrthographic(float width, float height, float near, float far) => F(SN.Matrix4x4.CreateOrthographic(width, height, near, far));
        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float near, float far) =>
            F(SN.Matrix4x4.CreateOrthographicOffCenter(left, right, bottom, top, near, far));

        public static Matrix Invert(Matrix m) { SN.Matrix4x4.Invert(m.N, out SN.Matrix4x4 r); return F(r); }
        public static void Invert(ref Matrix m, out Matrix result) => result = Invert(m);

        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            bool ok = SN.Matrix4x4.Decompose(N, out SN.Vector3 s, out SN.Quaternion r, out SN.Vector3 t);
            scale = Vector3.F(s); rotation = Quaternion.F(r); translation = Vector3.F(t);
            return ok;
        }

        public static Matrix operator *(Matrix a, Matrix b) => F(a.N * b.N);
    }
}
