// Stand-in for XNA Framework 3.1 (not served by any registry): Ray.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Ray
    {
        public Vector3 Position, Direction;

        // Slab test: distance along Direction to where the ray enters the box (0 from inside), null on a miss.
        public float? Intersects(BoundingBox box)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float p = i == 0 ? Position.X : i == 1 ? Position.Y : Position.Z;
                float d = i == 0 ? Direction.X : i == 1 ? Direction.Y : Direction.Z;
                float lo = i == 0 ? box.Min.X : i == 1 ? box.Min.Y : box.Min.Z;
                float hi = i == 0 ? box.Max.X : i == 1 ? box.Max.Y : box.Max.Z;
                if (Math.Abs(d) < 1e-6f) { if (p < lo || p > hi) return null; continue; }
                float t1 = (lo - p) / d, t2 = (hi - p) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                enter = Math.Max(enter, t1); exit = Math.Min(exit, t2);
                if (enter > exit) return null;
            }
            if (exit < 0) return null;
            return Math.Max(enter, 0f);
        }
    }
}
