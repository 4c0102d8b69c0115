using Microsoft.Xna.Framework;

namespace Burst.Physics.Collision
{
    public static class TCollisionHelper
    {
        /// <summary>
        /// Sweeps self by velocity * dt against the still box other. Gives the first and last
        /// times of contact as parts of the step (0 to 1); boxes already overlapping touch from 0.
        /// </summary>
        public static bool AABBSweep(ref BoundingBox other, ref BoundingBox self, Vector3 velocity,
            float dt, ref float enterTime, ref float exitTime)
        {
            enterTime = 0.0f;
            exitTime = 1.0f;
            Vector3 move = velocity * dt;
            return SweepAxis(self.Min.X, self.Max.X, other.Min.X, other.Max.X, move.X, ref enterTime, ref exitTime)
                && SweepAxis(self.Min.Y, self.Max.Y, other.Min.Y, other.Max.Y, move.Y, ref enterTime, ref exitTime)
                && SweepAxis(self.Min.Z, self.Max.Z, other.Min.Z, other.Max.Z, move.Z, ref enterTime, ref exitTime);
        }

        // Narrows the contact times to the part of the step where the two spans overlap on one
        // axis; false when they never do.
        private static bool SweepAxis(float selfMin, float selfMax, float otherMin, float otherMax,
            float move, ref float enterTime, ref float exitTime)
        {
            if (move == 0)
                return selfMax >= otherMin && selfMin <= otherMax;
            float t0 = (otherMin - selfMax) / move;
            float t1 = (otherMax - selfMin) / move;
            if (t0 > t1)
            {
                float t = t0; t0 = t1; t1 = t;
            }
            enterTime = MathHelper.Max(enterTime, t0);
            exitTime = MathHelper.Min(exitTime, t1);
            return enterTime <= exitTime;
        }
    }
}
