using Microsoft.Xna.Framework;

namespace Burst.Physics
{
    /// <summary>
    /// Settings shared by every body: the tolerance below which a value counts as zero, and the
    /// gravity applied each step.
    /// </summary>
    public class TPhysicsWorld
    {
        public static float sEpsilon = 0.0001f;
        public static Vector3 sGravity = new Vector3(0, -9.8f, 0);
    }
}
