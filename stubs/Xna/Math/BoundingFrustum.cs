// Stand-in for XNA Framework 3.1 (not served by any registry): BoundingFrustum (clip space -w<=x,y<=w, 0<=z<=w).
using System;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public class BoundingFrustum
    {
        Matrix matrix;
        readonly SN.Vector4[] planes = new SN.Vector4[6]; // (normal, d); a point p is inside when dot(normal, p) + d >= 0
        readonly Vector3[] corners = new Vector3[8];

        public BoundingFrustum(Matrix value) { Matrix = value; }

        public Matrix Matrix
        {
            get => matrix;
            set
            {
                matrix = value;
                Matrix m = value;
                var c1 = new SN.Vector4(m.M11, m.M21, m.M31, m.M41);
                var c2 = new SN.Vector4(m.M12, m.M22, m.M32, m.M42);
                var c3 = new SN.Vector4(m.M13, m.M23, m.M33, m.M43);
                var c4 = new SN.Vector4(m.M14, m.M24, m.M34, m.M44);
                planes[0] = c3; planes[1] = c4 - c3; planes[2] = c4 + c1; planes[3] = c4 - c1; planes[4] = c4 - c2; planes[5] = c4 + c2;
                Matrix inv = Matrix.Invert(m);
                // Near corners then far corners, each as top-left, top-right, bottom-right, bottom-left.
                for (int i = 0; i < 8; i++)
                {
                    var v = Vector4.Transform(new Vector4(i % 4 == 0 || i % 4 == 3 ? -1 : 1, i % 4 < 2 ? 1 : -1, i < 4 ? 0 : 1, 1), inv);
                    corners[i] = new Vector3(v.X, v.Y, v.Z) / v.W;
                }
            }
        }

        public Vector3[] GetCorners() => (Vector3[])corners.Clone();

        public bool Intersects(BoundingSphere sphere)
        {
            foreach (SN.Vector4 p in planes)
            {
                var n = new Vector3(p.X, p.Y, p.Z);
                if ((SN.Vector3.Dot(n.N, sphere.Center.N) + p.W) / n.N.Length() < -sphere.Radius) return false;
            }
            return true;
        }

        // Exact test by separating axes: frustum face normals, box axes, and box axes crossed with frustum edges.
        public bool Intersects(BoundingBox box)
        {
            Vector3[] boxCorners = box.GetCorners();
            Vector3[] boxAxes = { Vector3.Right, Vector3.Up, Vector3.Backward };
            foreach (Vector3 a in boxAxes) if (Separated(a, boxCorners)) return false;
            foreach (SN.Vector4 p in planes) if (Separated(new Vector3(p.X, p.Y, p.Z), boxCorners)) return false;
            for (int i = 0; i < 4; i++)
            {
                Vector3[] edges = { corners[(i + 1) % 4] - corners[i], corners[4 + (i + 1) % 4] - corners[4 + i], corners[i + 4] - corners[i] };
                foreach (Vector3 e in edges)
                    foreach (Vector3 a in boxAxes)
                        if (Separated(Vector3.F(SN.Vector3.Cross(e.N, a.N)), boxCorners)) return false;
            }
            return true;
        }

        bool Separated(Vector3 axis, Vector3[] other)
        {
            if (axis.LengthSquared() < 1e-12f) return false;
            float min1 = float.MaxValue, max1 = float.MinValue, min2 = float.MaxValue, max2 = float.MinValue;
            foreach (Vector3 c in corners) { float d = SN.Vector3.Dot(axis.N, c.N); min1 = Math.Min(min1, d); max1 = Math.Max(max1, d); }
            foreach (Vector3 c in other) { float d = SN.Vector3.Dot(axis.N, c.N); min2 = Math.Min(min2, d); max2 = Math.Max(max2, d); }
            return max1 < min2 || max2 < min1;
        }
    }
}
