/*
 * Integrates a body's velocity each step, limits its movement per axis by collision times and
 * pushes it out of contact by gathered offsets. AddCollisionRecord keeps the smallest time seen
 * per axis, while the AddCollisionOffset variants keep the per-axis minimum, a running sum or a
 * direct overwrite. A body with child bodies acts as a container: queries descend into the
 * children and never test its own shapes. A body sleeps after a run of slow steps and wakes only
 * when Velocity or IsActive is set from outside. Static bodies rebuild their shapes only after a
 * transform setter marks them dirty, while every ResolveCollisionResult call rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Burst.Physics
{
    /// <summary>
    /// Rigid body with position, velocity, damping and sleep state. Each step runs
    /// PrepareCollisionPhase, then collision queries that shrink mCollisionTime and gather
    /// offsets, then ResolveCollisionResult.
    /// </summary>
    public class TBody
    {
        #region fields
        private bool mIsStatic = false;
        /// <summary>
        /// Starts dirty so the first PrepareCollisionPhase of a static body builds its shapes.
        /// </summary>
        private bool mIsTransformDirty = true;
        private bool mHasFirstCollisionOffset = false;
        private bool mIsActive = true;
        private int mGroupID = 0;
        /// <summary>
        /// Counts consecutive active steps with speed below the threshold; any faster step resets
        /// it.
        /// </summary>
        private int mInactiveTurnCount = 0;
        /// <summary>
        /// Shared by all bodies: with 3, the third slow step in a row puts a body to sleep.
        /// </summary>
        public static int sInactiveTurnCount = 3;
        private TPhysicsWorld mPhysicsWorld;

        private Vector3 mPosition = Vector3.Zero;
        private Matrix mRotation = Matrix.Identity;
        private Vector3 mScale = Vector3.One;

        private Vector3 mVelocity = Vector3.Zero;
        private Vector3 mForce = Vector3.Zero;
        private float mMass = 1.0f;
        /// <summary>
        /// Multiplies X and Z velocity on each active step; Y is not damped.
        /// </summary>
        private float mDampingFactor = 0.9f;

        private Object mData = null;
        /// <summary>
        /// Starts as a zero box at the origin, and AddShape merges into it, so the box also covers
        /// the origin until UpdateShapes rebuilds it.
        /// </summary>
        private BoundingBox mAABB = new BoundingBox();

        private List<TShape> mShapes = new List<TShape>();
        /// <summary>
        /// Child bodies. When any are present, the collision methods test these instead of this
        /// body's shapes.
        /// </summary>
        private List<TBody> mBodies = new List<TBody>();

        /// <summary>
        /// Push-out vector added to the position in ResolveCollisionResult and cleared in
        /// PrepareCollisionPhase.
        /// </summary>
        private Vector3 mCollisionOffset = Vector3.Zero;
        /// <summary>
        /// The fraction of this step's motion allowed on each axis, from 0 to 1. It is zero until
        /// the first active PrepareCollisionPhase sets it to one, so a body resolved before that
        /// does not move.
        /// </summary>
        private Vector3 mCollisionTime = Vector3.Zero;
        #endregion

        #region constructors
        public TBody()
        {
        }

        public TBody(Vector3 position, Matrix rotation, float mass)
        {
            mPosition = position;
            mRotation = rotation;
            mMass = mass;
        }
        #endregion

        #region methods
        /// <summary>
        /// Rebuilds the box from the shapes alone, starting from the first shape's box. With no
        /// shapes, the previous box is kept.
        /// </summary>
        public void UpdateShapes()
        {
            mIsTransformDirty = false;
            for (int i = 0; i < mShapes.Count; i++)
            {
                mShapes[i].Update();
            }
            if (mShapes.Count > 0)
            {
                mAABB = mShapes[0].AABB;
                if (mShapes.Count > 1)
                {
                    for (int i = 1; i < mShapes.Count; i++)
                    {
                        BoundingBox box = mShapes[i].AABB;
                        BoundingBox.CreateMerged(ref mAABB, ref box, out mAABB);
                    }
                }
            }
        }

        public void AddShape(TShape shape)
        {
            mShapes.Add(shape);
            // Sets the back reference that AddCollisionOffset reads through shape.Body.
            shape.Body = this;
            BoundingBox box = shape.AABB;
            // This only grows the box; the next UpdateShapes replaces it with a fresh union.
            BoundingBox.CreateMerged(ref mAABB, ref box, out mAABB);
        }

        public void AddBody(TBody body)
        {
            mBodies.Add(body);
        }

        public void RemoveBody(TBody body)
        {
            mBodies.Remove(body);
        }

        /// <summary>
        /// The sweep moves this body's box by its own velocity over dt against the other body's
        /// box. tFirst and tLast are filled but not used; only the hit result decides whether to go
        /// deeper.
        /// </summary>
        public void ProcessCollisionWithStaticBodies(List<TBody> bodies, float dt)
        {
            for (int i = 0; i < bodies.Count; i++)
            {
                float tFirst = 0;
                float tLast = 0;

                // first, check the AABBs of the two bodies to see if they collide
                if (Collision.TCollisionHelper.AABBSweep(ref bodies[i].mAABB, ref mAABB, mVelocity, dt, ref tFirst, ref tLast))
                {
                    // if the body has valid children shapes, go on to check the collisions between shapes
                    if (bodies[i].mBodies.Count > 0)
                    {
                        // The child list is passed with the same dt, so nesting of any depth is
                        // searched, and the container's own shapes are skipped.
                        ProcessCollisionWithStaticBodies(bodies[i].mBodies, dt);
                    }
                    // otherwise check collisions between the shapes in this body and the other body
                    else
                    {
                        ProcessCollisionWithStaticShapes(bodies[i].mShapes, dt);
                    }
                }
            }
        }

        public void ProcessCollisionWithStaticShapes(List<TShape> shapes, float dt)
        {
            for (int j = 0; j < mShapes.Count; j++)
            {
                for (int k = 0; k < shapes.Count; k++)
                {
                    // get collision info and store them in this shape
                    mShapes[j].ProcessCollisionWithStaticShape(shapes[k], dt);
                }
            }
        }

        /// <summary>
        /// Matches the static case but skips this body itself. Only this body's velocity enters the
        /// sweep; the other body's box is taken where it stands.
        /// </summary>
        public void ProcessCollisionWithDynamicBodies(List<TBody> bodies, float dt)
        {
            for (int i = 0; i < bodies.Count; i++)
            {
                // do not collide with itself
                if (bodies[i] == this)
                    continue;

                float tFirst = 0;
                float tLast = 0;

                // first, check the AABBs of the two bodies to see if they collide
                if (Collision.TCollisionHelper.AABBSweep(ref bodies[i].mAABB, ref mAABB, mVelocity, dt, ref tFirst, ref tLast))
                {
                    // if the body has valid children shapes, go on to check the collisions between shapes
                    if (bodies[i].mBodies.Count > 0)
                    {
                        ProcessCollisionWithDynamicBodies(bodies[i].mBodies, dt);
                    }
                    // otherwise check collisions between the shapes in this body and the other body
                    else
                    {
                        ProcessCollisionWithDynamicShapes(bodies[i].mShapes, dt);
                    }
                }
            }
        }

        /// <summary>
        /// Each own shape is tested against each given shape: 2 own shapes and 3 others make 6
        /// calls.
        /// </summary>
        public void ProcessCollisionWithDynamicShapes(List<TShape> shapes, float dt)
        {
            for (int j = 0; j < mShapes.Count; j++)
            {
                for (int k = 0; k < shapes.Count; k++)
                {
                    // get collision info and store them in this shape
                    mShapes[j].ProcessCollisionWithDynamicShape(shapes[k], dt);
                }
            }
        }

        /// <summary>
        /// Keeps the earliest time per axis, clamped at zero: a current (1, 1, 1) with time (0.4,
        /// -0.2, 2) becomes (0.4, 0, 1). A time above the current value never raises it.
        /// </summary>
        public void AddCollisionRecord(ref Vector3 time)
        {
            mCollisionTime.X = Math.Max(0, Math.Min(mCollisionTime.X, time.X));
            mCollisionTime.Y = Math.Max(0, Math.Min(mCollisionTime.Y, time.Y));
            mCollisionTime.Z = Math.Max(0, Math.Min(mCollisionTime.Z, time.Z));
        }

        public void PrepareCollisionPhase(float dt)
        {
            // Static bodies refresh only here, and only after a transform setter has run; dynamic
            // bodies refresh at the end of each ResolveCollisionResult.
            if (mIsStatic && mIsTransformDirty == true)
            {
                UpdateShapes();
            }

            // A sleeping body is not integrated, so only an outside change through Velocity can
            // wake it here.
            if (mIsActive == false)
            {
                if (mVelocity.LengthSquared() > TPhysicsWorld.sEpsilon)
                {
                    mIsActive = true;
                }
            }

            if (mIsActive)
            {
                // A sleeping body skips this and keeps its last collision time.
                mCollisionTime = Vector3.One;

                // apply damping on velocity
                mVelocity.X *= mDampingFactor;
                mVelocity.Z *= mDampingFactor;

                // apply external force and gravity
                mVelocity.X += (TPhysicsWorld.sGravity.X + mForce.X / mMass) * dt;
                mVelocity.Y += (TPhysicsWorld.sGravity.Y + mForce.Y / mMass) * dt;
                mVelocity.Z += (TPhysicsWorld.sGravity.Z + mForce.Z / mMass) * dt;

                mForce.X = 0;
                mForce.Y = 0;
                mForce.Z = 0;

                // Checked after damping and forces. With the default threshold of 3, three slow
                // steps in a row put the body to sleep and restart the count.
                if (mVelocity.LengthSquared() < TPhysicsWorld.sEpsilon)
                {
                    mInactiveTurnCount++;
                    if (mInactiveTurnCount >= sInactiveTurnCount)
                    {
                        mIsActive = false;
                        mInactiveTurnCount = 0;
                    }
                }
                else
                {
                    mInactiveTurnCount = 0;
                }
            }

            // Offsets gathered last step are discarded, for sleeping bodies too, so this step's
            // collisions start fresh and ResolveCollisionResult does not add an old offset again.
            mHasFirstCollisionOffset = false;
            mCollisionOffset = Vector3.Zero;
        }

        /// <summary>
        /// Example: X velocity 4, dt 0.5 and collision time 0.25 move the body 0.5 on X instead of
        /// 2.
        /// </summary>
        public void ResolveCollisionResult(float dt)
        {
            // apply velocity to the position
            mPosition.X += mVelocity.X * dt * mCollisionTime.X;
            mPosition.Y += mVelocity.Y * dt * mCollisionTime.Y;
            mPosition.Z += mVelocity.Z * dt * mCollisionTime.Z;

            // IMPORTANT: clear small velocities to clear unecessary position offsets due to small numerical errors
            if (mCollisionTime.X < TPhysicsWorld.sEpsilon)
                mVelocity.X = 0;
            if (mCollisionTime.Y < TPhysicsWorld.sEpsilon)
                mVelocity.Y = 0;
            if (mCollisionTime.Z < TPhysicsWorld.sEpsilon)
                mVelocity.Z = 0;

            // The offset is added after the swept move, so it corrects the position the body would
            // otherwise reach.
            if (mCollisionOffset.LengthSquared() > 0)
            {
                mPosition.X += mCollisionOffset.X;
                mPosition.Y += mCollisionOffset.Y;
                mPosition.Z += mCollisionOffset.Z;
            }

            // Runs for every body, so shapes and box follow the new position for the next step's
            // queries; it also clears the dirty flag.
            UpdateShapes();
        }

        /// <summary>
        /// Offsets from shapes on non-static bodies are ignored. Later offsets keep the smaller
        /// value per axis: (0, 0.3, 0) then (0.1, 0.1, -0.2) gives (0, 0.1, -0.2).
        /// </summary>
        public void AddCollisionOffset(ref Vector3 depth, TShape shape)
        {
            if (shape.Body.IsStatic)
            {
                // first offset in this frame, directly set values
                if (!mHasFirstCollisionOffset)
                {
                    mHasFirstCollisionOffset = true;
                    mCollisionOffset = depth;
                }
                // has been set with previous offset, take the min values
                else
                {
                    mCollisionOffset.X = Math.Min(mCollisionOffset.X, depth.X);
                    mCollisionOffset.Y = Math.Min(mCollisionOffset.Y, depth.Y);
                    mCollisionOffset.Z = Math.Min(mCollisionOffset.Z, depth.Z);
                }
            }
        }

        /// <summary>
        /// No filter on the other body, and values add up: (0, 0.3, 0) then (0, 0.1, -0.2) gives
        /// (0, 0.4, -0.2).
        /// </summary>
        public void AddCollisionOffset(ref Vector3 depth)
        {
            // first offset in this frame, directly set values
            if (!mHasFirstCollisionOffset)
            {
                mHasFirstCollisionOffset = true;
                mCollisionOffset = depth;
            }
            // has been set with previous offset, take the sum of the values
            else
            {
                mCollisionOffset.X += depth.X;
                mCollisionOffset.Y += depth.Y;
                mCollisionOffset.Z += depth.Z;
            }
        }

        /// <summary>
        /// Overwrites without setting mHasFirstCollisionOffset, so a later AddCollisionOffset call
        /// in the same step still treats its value as the first and replaces this one.
        /// </summary>
        public void AddCollisionOffsetDirect(ref Vector3 depth)
        {
            mCollisionOffset.X = depth.X;
            mCollisionOffset.Y = depth.Y;
            mCollisionOffset.Z = depth.Z;
        }

        /// <summary>
        /// Enable and Disable change only the static flag, not the sleep state.
        /// </summary>
        public void Enable()
        {
            mIsStatic = false;
        }

        public void Disable()
        {
            mIsStatic = true;
        }
        #endregion

        #region properties
        public Vector3 Position
        {
            get { return mPosition; }
            // Marks the transform dirty, which matters for static bodies because they rebuild
            // shapes only when dirty.
            set 
            {
                mPosition = value;
                mIsTransformDirty = true;
            }
        }

        public Matrix Rotation
        {
            get { return mRotation; }
            set 
            { 
                mRotation = value;
                mIsTransformDirty = true; 
            }
        }

        public Vector3 Scale
        {
            get { return mScale; }
            set 
            { 
                mScale = value;
                mIsTransformDirty = true;
            }
        }

        public Vector3 Velocity
        {
            get { return mVelocity; }
            // Setting a velocity above the threshold wakes a sleeping body at the next
            // PrepareCollisionPhase.
            set { mVelocity = value; }
        }

        public Vector3 Force
        {
            get { return mForce; }
            set { mForce = value; }
        }

        public float Mass
        {
            get { return mMass; }
            // A mass of zero makes the body static, and setting a non-zero mass later does not
            // clear that.
            set { mMass = value; if (mMass == 0) IsStatic = true; }
        }

        public BoundingBox AABB
        {
            get { return mAABB; }
        }

        public bool IsStatic
        {
            get { return mIsStatic; }
            set { mIsStatic = value; }
        }

        public Object Data
        {
            get { return mData; }
            set { mData = value; }
        }

        /// <summary>
        /// Returns the live child list, the same one AddBody and RemoveBody change.
        /// </summary>
        public List<TBody> Bodies
        {
            get { return mBodies; }
        }

        public List<TShape> Shapes
        {
            get { return mShapes; }
        }

        public int GroupID
        {
            get { return mGroupID; }
            set { mGroupID = value; }
        }

        public TPhysicsWorld PhysicsWorld
        {
            get { return mPhysicsWorld; }
            set { mPhysicsWorld = value; }
        }

        public bool IsActive
        {
            get { return mIsActive;}
            set { mIsActive = value; }
        }

        #endregion

    }
}
