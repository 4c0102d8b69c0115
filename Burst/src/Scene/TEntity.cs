/*
 * Base for scene objects. It holds the parent scene node, a name, bounding volumes and a local
 * transform, with empty virtual Draw and Update methods for subclasses to fill. Subclasses compute
 * the bounds; this class only stores them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.Scene
{
    public class TEntity
    {
        protected TSceneNode mParentNode = null;
        protected string mName = "";
        protected BoundingBox mAABB = new BoundingBox();
        protected BoundingSphere mBoundingSphere = new BoundingSphere();
        /// <summary>
        /// Applied before the parent node's world transform when a subclass builds a world matrix.
        /// </summary>
        protected Matrix mLocalTransform = Matrix.Identity;

        public TEntity(string name)
        {
            mName = name;
        }

        public TEntity()
        {
        }

        public virtual void Draw(ref Matrix view, ref Matrix projection)
        {
        }

        public virtual void Draw(GraphicsDevice device, Effect effect)
        {
        }

        public virtual void Update(float dt)
        {
        }

        /// <summary>
        /// Only stores the node; it does not add this entity to the node.
        /// </summary>
        public virtual void SetParentNode(TSceneNode node)
        {
            mParentNode = node;
        }

        public BoundingSphere BoundingSphereVolume
        {
            get { return mBoundingSphere; }
            set { mBoundingSphere = value; }
        }

        public BoundingBox AABB
        {
            get { return mAABB; }
        }

        public TSceneNode ParentNode
        {
            get { return mParentNode; }
        }

        public Matrix LocalTransform
        {
            get { return mLocalTransform; }
            set { mLocalTransform = value; }
        }
    }
}
