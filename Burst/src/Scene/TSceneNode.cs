/*
 * A scene node that owns a list of entities, updates them after itself each frame, and keeps a
 * bounding sphere and box merged from their volumes. Adding or removing entities re-merges the
 * bounds, and scale changes resize the sphere's radius. Transform updates move the sphere's centre
 * to the node's derived position. A subclass can seed the radius before calling the base
 * UpdateBoundingSphere.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Burst.Game;
using Burst.GUI;

namespace Burst.Scene
{
    public class TSceneNode : TNode
    {
        public TSceneNode(string name)
            :base(name)
        {

        }

        public override void Update(float dt)
        {
            // The node's own update runs before its entities' updates.
            base.Update(dt);

            for (int i = 0; i < mEntities.Count; i++)
            {
                mEntities[i].Update(dt);
            }
        }

        public void AddEntity(TEntity entity)
        {
            // Duplicates are ignored; a new entity gets this node as its parent, and the bounds
            // are re-merged.
            if (!mEntities.Contains(entity))
            {
                mEntities.Add(entity);
                entity.SetParentNode(this);
                UpdateBoundingSphere();
            }
        }

        public void AddEntities(List<TEntity> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                if (!mEntities.Contains(entities[i]))
                {
                    mEntities.Add(entities[i]);
                    entities[i].SetParentNode(this);
                }
            }
            // The bounds are re-merged once after the whole list rather than once per entity.
            UpdateBoundingSphere();
        }

        public void RemoveEntity(TEntity entity)
        {
            // Removing an entity that is not in the list still re-merges the bounds.
            mEntities.Remove(entity);
            UpdateBoundingSphere();
        }

        public virtual void UpdateBoundingSphere()
        {
            // The scale from SetScale is taken off before merging and put back after, so the
            // entities merge unscaled; a zero scale left nothing to take off.
            if (mRadiusScale != 0)
                mBoundingSphere.Radius /= mRadiusScale;
            // The merge starts from the current sphere and box, so each entity's volume is folded
            // into what is already there.
            foreach (TEntity entity in mEntities)
            {
                mBoundingSphere = BoundingSphere.CreateMerged(mBoundingSphere, entity.BoundingSphereVolume);
                mAABB = BoundingBox.CreateMerged(mAABB, entity.AABB);
            }
            
            // The unscaled radius is kept so that SetScale can rescale from it later; for example,
            // a merged radius of 5 with scale 2 stores 5 and leaves the sphere at 10.
            mOriginalRadius = mBoundingSphere.Radius;
            mBoundingSphere.Radius *= mRadiusScale;
        }

        public void UpdateBoundingSpherePosition()
        {
            // When the node is flagged, its derived position is refreshed from the parent first,
            // so the centre is not set from a stale position.
            if (mNeedUpdateFromParent)
            {
                UpdateFromParent();
            }
            
            mBoundingSphere.Center = mDerivedPosition;
        }

        public void SetScale(Vector3 scale)
        {
            mScale = scale;
            RequireUpdate();

            // The radius factor is the length of the scale vector, so (1,1,1) gives about 1.732
            // while SetScale(1f) gives 1, and (2,0,0) gives 2.
            mRadiusScale = (float) Math.Sqrt(scale.X * scale.X + scale.Y * scale.Y + scale.Z * scale.Z);
            // Resizing always starts from the stored unscaled radius, so repeated calls do not
            // compound.
            mBoundingSphere.Radius = mOriginalRadius * mRadiusScale;
        }

        public void SetScale(float scale)
        {
            mScale = new Vector3(scale);
            RequireUpdate();

            mRadiusScale = scale;
            mBoundingSphere.Radius = mOriginalRadius * mRadiusScale;
        }

        /// <summary>
        /// Transform updates only move the sphere's centre; SetScale and UpdateBoundingSphere
        /// handle the radius.
        /// </summary>
        protected override void UpdateTransform()
        {
            UpdateBoundingSpherePosition();
        }

        public BoundingSphere BoundingSphereVolume
        {
            get { return mBoundingSphere; }
            set { mBoundingSphere = value; }
        }

        public List<TEntity> Entities
        {
            get { return mEntities; }
        }

        public BoundingBox AABB
        {
            get { return mAABB; }
        }

        public bool Visible
        {
            get { return mIsVisible; }
            set { mIsVisible = value; }
        }

        /// <summary>
        /// Protected so that subclasses can seed the volumes before the base merge.
        /// </summary>
        protected BoundingBox mAABB;

        protected BoundingSphere mBoundingSphere;

        private bool mIsVisible = true;

        private List<TEntity> mEntities = new List<TEntity>();

        private float mOriginalRadius = 1;

        /// <summary>
        /// Factor the last SetScale applied to the radius.
        /// </summary>
        private float mRadiusScale = 1;
    }
}
