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
            float[] selfMin = { self.Min.X, self.Min.Y, self.Min.Z };
            float[] selfMax = { self.Max.X, self.Max.Y, self.Max.Z };
            float[] otherMin = { other.Min.X, other.Min.Y, other.Min.Z };
            float[] otherMax = { other.Max.X, other.Max.Y, other.Max.Z };
            float[] d = { move.X, move.Y, move.Z };

            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (selfMax[i] < otherMin[i] || selfMin[i] > otherMax[i])
                        return false;
                    continue;
                }
                float t0 = (otherMin[i] - selfMax[i]) / d[i];
                float t1 = (otherMax[i] - selfMin[i]) / d[i];
                if (t0 > t1)
                {
                    float t = t0; t0 = t1; t1 = t;
                }
                enterTime = MathHelper.Max(enterTime, t0);
                exitTime = MathHelper.Min(exitTime, t1);
                if (enterTime > exitTime)
                    return false;
            }
            return true;
        }
    }
}
