// Stand-in for XNA Framework 3.1 (not served by any registry): BoundingSphere.
namespace Microsoft.Xna.Framework
{
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        // Smallest sphere holding both: the bigger one if it already holds the other.
        public static BoundingSphere CreateMerged(BoundingSphere a, BoundingSphere b)
        {
            Vector3 d = b.Center - a.Center;
            float dist = d.N.Length();
            if (dist + b.Radius <= a.Radius) return a;
            if (dist + a.Radius <= b.Radius) return b;
            float radius = (dist + a.Radius + b.Radius) * 0.5f;
            return new BoundingSphere { Center = a.Center + d * ((radius - a.Radius) / dist), Radius = radius };
        }
    }
}
