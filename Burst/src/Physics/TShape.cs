/*
 * Represents a body's collision volume as an axis-aligned box, kept in local terms (center offset
 * and half-extent) and rebuilt in world space from the owning body's position and scale. Update
 * must run before testing each step, since IsIntersect, the sweeps and IsCollideWithRay all read
 * the stored box. The collision methods sweep this box against another along the body's velocity.
 * They then either push the body out along the axis of least overlap or record per-axis values on
 * the body through AddCollisionOffset and AddCollisionRecord. The static and dynamic variants
 * differ in push-out strength and in how small gaps are treated.
 */
using System;

using Microsoft.Xna.Framework;

using Burst.Physics.Collision;

namespace Burst.Physics
{
    /// <summary>
    /// shape of a physics entity, for now we only use AABB as collision detection
    /// </summary>
    public class TShape
    {
        #region Members

        #region Const

        #region Protected

        /// <summary>
        /// axis aligned bounding box
        /// </summary>
        protected BoundingBox mAABB;

        /// <summary>
        /// position relative to the body
        /// </summary>
        protected Vector3 mLocalCenter = Vector3.Zero;

        /// <summary>
        /// world position of the center of the shape
        /// </summary>
        protected Vector3 mWorldCenter = Vector3.Zero;

        /// <summary>
        /// extent in object space
        /// </summary>
        protected Vector3 mLocalExtent = Vector3.One;

        /// <summary>
        /// extent in world space
        /// </summary>
        protected Vector3 mWorldExtent = Vector3.One;

        #endregion

        #endregion

        #region Variable
        private bool mIsEnabled = true;
        #endregion

        #region Reference

        /// <summary>
        /// Owning body. The collision methods read its velocity and report to it, so it must be set
        /// before they run.
        /// </summary>
        private TBody mBody = null;
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="extent">extent of the AABB shape</param>
        public TShape(Vector3 extent)
        {
            // The extent is a half-size: extent (1,2,1) about the origin gives a box from
            // (-1,-2,-1) to (1,2,1).
            mLocalExtent = extent;
            mAABB = new BoundingBox(mLocalCenter - extent, mLocalCenter + extent);
        }

        /// <summary>
        /// Like the first constructor but offset from the body by position. The box stays in local
        /// terms until Update places it in the world.
        /// </summary>
        public TShape(Vector3 position, Vector3 extent)
        {
            mLocalCenter = position;
            mLocalExtent = extent;
            mAABB = new BoundingBox(mLocalCenter - extent, mLocalCenter + extent);
        }

        #endregion

        #region Methods

        /// <summary>
        /// using the body's position and scale to update the world representation of the shape
        /// </summary>
        public virtual void Update()
        {
            // With no body the box keeps its last values, which for a new shape are local
            // coordinates.
            if (mBody != null)
            {
                // Scale multiplies only the extent, not the local offset. Example: a body at
                // (10,0,0) with scale (2,1,1), local center (1,0,0) and extent (1,1,1) gives
                // center (11,0,0), extent (2,1,1) and a box from (9,-1,-1) to (13,1,1).
                mWorldCenter.X = mBody.Position.X + mLocalCenter.X;
                mWorldCenter.Y = mBody.Position.Y + mLocalCenter.Y;
                mWorldCenter.Z = mBody.Position.Z + mLocalCenter.Z;
                mWorldExtent.X = mLocalExtent.X * mBody.Scale.X;
                mWorldExtent.Y = mLocalExtent.Y * mBody.Scale.Y;
                mWorldExtent.Z = mLocalExtent.Z * mBody.Scale.Z;

                mAABB.Min.X = mWorldCenter.X - mWorldExtent.X;
                mAABB.Min.Y = mWorldCenter.Y - mWorldExtent.Y;
                mAABB.Min.Z = mWorldCenter.Z - mWorldExtent.Z;
                mAABB.Max.X = mWorldCenter.X + mWorldExtent.X;
                mAABB.Max.Y = mWorldCenter.Y + mWorldExtent.Y;
                mAABB.Max.Z = mWorldCenter.Z + mWorldExtent.Z;
            }
        }

        /// <summary>
        /// whethe or not this shape is intersect with another shape
        /// </summary>
        public bool IsIntersect(TShape shape)
        {
            // Compares the stored world boxes, so both shapes need a current Update.
            return mAABB.Intersects(shape.mAABB);
        }

        /// <summary>
        /// enable this shape
        /// </summary>
        public void Enable()
        { mIsEnabled = true; }
        /// <summary>
        /// disable this shape
        /// </summary>
        public void Disable()
        { mIsEnabled = false; }

        public void ProcessCollision(TShape shape, float dt)
        {
        }

        public void ProcessCollisionWithStaticShape(TShape shape, float dt)
        {
            Vector3 velocity = mBody.Velocity;
            // The sweep fills enterTime and exitTime from their starting values of 0 and 1. The
            // branches below treat an enterTime near zero as contact now and one between 0 and 1
            // as a hit within this step.
            float enterTime = 0,exitTime = 1.0f;
            if (TCollisionHelper.AABBSweep(ref shape.mAABB, ref mAABB, velocity, dt, ref enterTime, ref exitTime))
            {
                Vector3 difference = Vector3.Zero;
                difference.X = shape.mWorldCenter.X - mWorldCenter.X;
                difference.Y = shape.mWorldCenter.Y - mWorldCenter.Y;
                difference.Z = shape.mWorldCenter.Z - mWorldCenter.Z;

                Vector3 penetrationDepth = Vector3.Zero;
                // Per axis, the gap between the boxes: negative when their projections overlap,
                // positive when apart. Example: centers 3 apart on X with extents 1 and 1 give 1,
                // while centers 1.5 apart give -0.5.
                penetrationDepth.X = Math.Abs(difference.X) - (mWorldExtent.X + shape.mWorldExtent.X);
                penetrationDepth.Y = Math.Abs(difference.Y) - (mWorldExtent.Y + shape.mWorldExtent.Y);
                penetrationDepth.Z = Math.Abs(difference.Z) - (mWorldExtent.Z + shape.mWorldExtent.Z);
                // A gap whose square is under sEpsilon counts as touching, so boxes that only
                // touch are not taken as overlapping.
                if (penetrationDepth.X * penetrationDepth.X < TPhysicsWorld.sEpsilon)//collision at x axis
                    penetrationDepth.X = 0;
                if (penetrationDepth.Y * penetrationDepth.Y < TPhysicsWorld.sEpsilon)//collision at y axis
                    penetrationDepth.Y = 0;
                if (penetrationDepth.Z * penetrationDepth.Z < TPhysicsWorld.sEpsilon)//collision at z axis
                    penetrationDepth.Z = 0;

                // All three gaps negative means the boxes already overlap in volume, so the body
                // is pushed out rather than only limited.
                if (penetrationDepth.X < 0 && penetrationDepth.Y < 0 && penetrationDepth.Z < 0)//freeze
                {
                    // difference points from this shape toward the other, so scaling it by a
                    // negative depth moves the body away.
                    Vector3 normal = difference;
                    // Coinciding centres give no direction to push along, and normalizing a zero
                    // vector would give NaN.
                    if (normal != Vector3.Zero)
                        normal.Normalize();
                    penetrationDepth.X = Math.Abs(penetrationDepth.X);
                    penetrationDepth.Y = Math.Abs(penetrationDepth.Y);
                    penetrationDepth.Z = Math.Abs(penetrationDepth.Z);

                    // The axis with the smallest overlap gives the shortest way out, and ties fall
                    // to the Z branch. Example: depths (0.2,1,0.5) with normal (0.6,0.8,0) give an
                    // offset of (-0.24,0,0), which includes the doubling used here.
                    if (penetrationDepth.X < penetrationDepth.Y && penetrationDepth.X < penetrationDepth.Z)
                    {
                        normal.X = normal.X * -penetrationDepth.X * 2;
                        normal.Y = 0;
                        normal.Z = 0;
                    }
                    else if (penetrationDepth.Y < penetrationDepth.X && penetrationDepth.Y < penetrationDepth.Z)
                    {
                        normal.X = 0;
                        normal.Y = normal.Y * -penetrationDepth.Y * 2;
                        normal.Z = 0;
                    }
                    else
                    {
                        normal.X = 0;
                        normal.Y = 0;
                        normal.Z = normal.Z * -penetrationDepth.Z * 2;
                    }
                    mBody.AddCollisionOffset(ref normal);

                    Vector3 collisionRecord = Vector3.Zero;
                    // The record holds 0 on the pushed axis and 1 on the other two.
                    collisionRecord.X = Math.Abs(normal.X) > 0 ? 0 : 1.0f;
                    collisionRecord.Y = Math.Abs(normal.Y) > 0 ? 0 : 1.0f;
                    collisionRecord.Z = Math.Abs(normal.Z) > 0 ? 0 : 1.0f;
                    mBody.AddCollisionRecord(ref collisionRecord);
                }
                else
                {
                    // The contact is recorded only when no axis shows a gap of sEpsilon or more.
                    if (enterTime < TPhysicsWorld.sEpsilon)//collision
                    {
                        if (penetrationDepth.X < TPhysicsWorld.sEpsilon && penetrationDepth.Y < TPhysicsWorld.sEpsilon && penetrationDepth.Z < TPhysicsWorld.sEpsilon)
                        {
                            // An axis whose gap is within [0, sEpsilon) and whose velocity points
                            // toward the other shape records enterTime, which is near zero here;
                            // every other axis records 1. Example: falling onto the top of a box
                            // records about 0 on Y and 1 on X and Z.
                            if (penetrationDepth.X >= 0 && penetrationDepth.X < TPhysicsWorld.sEpsilon &&
                                difference.X * velocity.X > 0)
                            {
                                penetrationDepth.X = enterTime;
                            }
                            else
                            {
                                penetrationDepth.X = 1.0f;
                            }
                            if (penetrationDepth.Y >= 0 && penetrationDepth.Y < TPhysicsWorld.sEpsilon &&
                                difference.Y * velocity.Y > 0)
                            {
                                penetrationDepth.Y = enterTime;
                            }
                            else
                            {
                                penetrationDepth.Y = 1.0f;
                            }
                            if (penetrationDepth.Z >= 0 && penetrationDepth.Z < TPhysicsWorld.sEpsilon &&
                                difference.Z * velocity.Z > 0)
                            {
                                penetrationDepth.Z = enterTime;
                            }
                            else
                            {
                                penetrationDepth.Z = 1.0f;
                            }

                            mBody.AddCollisionRecord(ref penetrationDepth);
                            return;
                        }
                    }
                    else if (enterTime < 1.0f && enterTime > 0)
                    {
                        velocity.Normalize();
                        penetrationDepth.X = 1.0f - Math.Abs(velocity.X) * enterTime;
                        penetrationDepth.Y = 1.0f - Math.Abs(velocity.Y) * enterTime;
                        penetrationDepth.Z = 1.0f - Math.Abs(velocity.Z) * enterTime;

                        mBody.AddCollisionRecord(ref penetrationDepth);
                    }
                }

            }
        }

        /// <summary>
        /// Same as the static case except the push-out is not doubled, there is no snapping of
        /// small gaps to zero, and the approach test needs a product above sEpsilon.
        /// </summary>
        public void ProcessCollisionWithDynamicShape(TShape shape, float dt)
        {
            Vector3 velocity = mBody.Velocity;
            float enterTime = 0, exitTime = 1.0f;
            if (TCollisionHelper.AABBSweep(ref shape.mAABB, ref mAABB, velocity, dt, ref enterTime, ref exitTime))
            {
                Vector3 difference = Vector3.Zero;
                difference.X = shape.mWorldCenter.X - mWorldCenter.X;
                difference.Y = shape.mWorldCenter.Y - mWorldCenter.Y;
                difference.Z = shape.mWorldCenter.Z - mWorldCenter.Z;

                Vector3 penetrationDepth = Vector3.Zero;
                penetrationDepth.X = Math.Abs(difference.X) - (mWorldExtent.X + shape.mWorldExtent.X);
                penetrationDepth.Y = Math.Abs(difference.Y) - (mWorldExtent.Y + shape.mWorldExtent.Y);
                penetrationDepth.Z = Math.Abs(difference.Z) - (mWorldExtent.Z + shape.mWorldExtent.Z);

                if (penetrationDepth.X < 0 && penetrationDepth.Y < 0 && penetrationDepth.Z < 0)//freeze
                {
                    Vector3 normal = difference;
                    // Coinciding centres give no direction to push along, and normalizing a zero
                    // vector would give NaN.
                    if (normal != Vector3.Zero)
                        normal.Normalize();
                    penetrationDepth.X = Math.Abs(penetrationDepth.X);
                    penetrationDepth.Y = Math.Abs(penetrationDepth.Y);
                    penetrationDepth.Z = Math.Abs(penetrationDepth.Z);

                    if (penetrationDepth.X < penetrationDepth.Y && penetrationDepth.X < penetrationDepth.Z)
                    {
                        // The push-out is the overlap itself rather than twice it: depths
                        // (0.2,1,0.5) with normal (0.6,0.8,0) give (-0.12,0,0).
                        normal.X = normal.X * -penetrationDepth.X;
                        normal.Y = 0;
                        normal.Z = 0;
                    }
                    else if (penetrationDepth.Y < penetrationDepth.X && penetrationDepth.Y < penetrationDepth.Z)
                    {
                        normal.X = 0;
                        normal.Y = normal.Y * -penetrationDepth.Y;
                        normal.Z = 0;
                    }
                    else
                    {
                        normal.X = 0;
                        normal.Y = 0;
                        normal.Z = normal.Z * -penetrationDepth.Z;
                    }
                    mBody.AddCollisionOffset(ref normal);

                    Vector3 collisionRecord = Vector3.Zero;
                    collisionRecord.X = Math.Abs(normal.X) > 0 ? 0 : 1.0f;
                    collisionRecord.Y = Math.Abs(normal.Y) > 0 ? 0 : 1.0f;
                    collisionRecord.Z = Math.Abs(normal.Z) > 0 ? 0 : 1.0f;
                    mBody.AddCollisionRecord(ref collisionRecord);
                }
                else
                {
                    if (enterTime < TPhysicsWorld.sEpsilon)//collision
                    {
                        if (penetrationDepth.X < TPhysicsWorld.sEpsilon && penetrationDepth.Y < TPhysicsWorld.sEpsilon && penetrationDepth.Z < TPhysicsWorld.sEpsilon)
                        {
                            // An axis counts as approaching only when difference times velocity
                            // exceeds sEpsilon, so a very slow approach along an axis records 1
                            // there.
                            if (penetrationDepth.X >= 0 && penetrationDepth.X < TPhysicsWorld.sEpsilon &&
                                difference.X * velocity.X > TPhysicsWorld.sEpsilon)
                            {
                                penetrationDepth.X = enterTime;
                            }
                            else
                            {
                                penetrationDepth.X = 1.0f;
                            }
                            if (penetrationDepth.Y >= 0 && penetrationDepth.Y < TPhysicsWorld.sEpsilon &&
                                difference.Y * velocity.Y > TPhysicsWorld.sEpsilon)
                            {
                                penetrationDepth.Y = enterTime;
                            }
                            else
                            {
                                penetrationDepth.Y = 1.0f;
                            }
                            if (penetrationDepth.Z >= 0 && penetrationDepth.Z < TPhysicsWorld.sEpsilon &&
                                difference.Z * velocity.Z > TPhysicsWorld.sEpsilon)
                            {
                                penetrationDepth.Z = enterTime;
                            }
                            else
                            {
                                penetrationDepth.Z = 1.0f;
                            }

                            mBody.AddCollisionRecord(ref penetrationDepth);
                            return;
                        }
                    }
                    else if (enterTime < 1.0f)
                    {
                        velocity.Normalize();
                        penetrationDepth.X = 1.0f - Math.Abs(velocity.X) * enterTime;
                        penetrationDepth.Y = 1.0f - Math.Abs(velocity.Y) * enterTime;
                        penetrationDepth.Z = 1.0f - Math.Abs(velocity.Z) * enterTime;

                        mBody.AddCollisionRecord(ref penetrationDepth);
                    }
                }
            }
        }

        public virtual bool IsCollideWithRay(ref Ray ray, ref float? t)
        {
            // t receives the distance along the ray to the box, or null when the ray misses; the
            // return value only reports whether it hit.
            t = ray.Intersects(mAABB);
            if (t.HasValue)
                return true;
            else
                return false;
        }
        #endregion

        #region Properties

        public bool IsEnabled
        { get { return mIsEnabled; } }

        /// <summary>
        /// body that this shape is belongs to
        /// </summary>
        public TBody Body
        {
            get { return mBody; }
            set { mBody = value; }
        }

        /// <summary>
        /// AABB of the shape
        /// </summary>
        public BoundingBox AABB
        { get { return mAABB; } }
        #endregion

    }
}
