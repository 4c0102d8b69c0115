/*
 * Moves a camera toward a rest point offset from a chased scene node with a damped spring, and
 * aims it at a point offset from the node. CalculatePositions works out the rest point and the
 * look-at point. Update integrates the spring and flags the matrices as outdated, and
 * UpdateMatrices rebuilds the view, frustum and rotation from the position and look-at point.
 * Reset and setting a new ChaseNode place the camera straight on the rest point with no velocity.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.Scene
{
    /// <summary>
    /// a camera that can chase another node automatically
    /// </summary>
    public class TChaseCamera : TCamera
    {
        #region Members

        #region Variable

        #region Basic
        private TSceneNode mChaseNode = null;
        /// <summary>
        /// Spring constants: the pull grows with stiffness, damping opposes velocity, and both
        /// forces are divided by mass.
        /// </summary>
        private float mStiffness = 1500f;
        private float mDamping = 600f;
        private float mMass = 50f;

        /// <summary>
        /// Rest point offset from the node, rotated by the node's rotation when mIsAlwaysLookAtBack
        /// is true.
        /// </summary>
        private Vector3 mPositionOffset = new Vector3(0, 5, 10);
        /// <summary>
        /// Look-at offset, always applied in world axes.
        /// </summary>
        private Vector3 mLookAtOffset = new Vector3(0, 3, 0);
        private bool mIsChaseNode = true;
        private bool mIsAlwaysLookAtBack = true;

        private Vector3 mVelocity = Vector3.Zero;
        /// <summary>
        /// Spring rest point computed by CalculatePositions.
        /// </summary>
        private Vector3 mOriginalPosition = Vector3.Zero;
        private Vector3 mLookAtPosition = Vector3.Zero;
        private Vector3 mUpVector = Vector3.Up;
        #endregion

        #endregion

        #endregion

        #region Constructors

        public TChaseCamera()
        {
            Reset();
        }

        public TChaseCamera(TSceneNode node)
        {
            mChaseNode = node;
            Reset();
        }

        #endregion

        #region Methods

        public override void Update(float dt)
        {
            // A zero or negative step is ignored, leaving position and velocity unchanged.
            if (dt <= 0)
                return;

            CalculatePositions();

            Vector3 displacement = mPosition - mOriginalPosition;
            // Example with the defaults, a displacement of 1 on Z, zero velocity and dt 0.01: the
            // force is -1500, the acceleration -30 and the velocity -0.3, so the camera moves
            // -0.003 toward the rest point.
            Vector3 springAcceleration = -mStiffness * displacement - mDamping * mVelocity;
            Vector3 acceleration = springAcceleration / mMass;

            // Velocity is updated before position, so the new velocity moves the camera in this
            // same step.
            mVelocity += acceleration * dt;
            Position += mVelocity * dt;

            mIsMatricesOutdated = true;
            base.Update(dt);
        }

        protected override void UpdateMatrices()
        {
            // A camera sitting on its look-at point has no view direction for CreateLookAt, so the
            // method throws instead.
            if (this.Position == mLookAtPosition)
            {
                throw new InvalidOperationException("Position not valid!");
            }

            Matrix.CreateLookAt(ref mPosition, ref mLookAtPosition, ref mUpVector, out mView);
            mFrustum.Matrix = mView * mProjection;

            Vector3 scale, translation;
            // The rotation is taken from the view matrix itself, and its scale and translation are
            // discarded.
            mView.Decompose(out scale, out mRotation, out translation);

            mIsMatricesOutdated = false;
        }

        public void Reset()
        {
            CalculatePositions();
            // The camera jumps straight to the rest point with zero velocity, so there is no
            // spring swing after a reset.
            this.Position = mOriginalPosition;
            mVelocity = Vector3.Zero;
            if (mChaseNode != null)
                this.Rotation = Quaternion.CreateFromRotationMatrix(mChaseNode.Rotation);
        }

        protected void CalculatePositions()
        {
            if (mChaseNode != null && mIsChaseNode)
            {
                if (mIsAlwaysLookAtBack)
                {
                    // TransformNormal applies only the rotation part of the node's matrix.
                    // Example: with the default offset (0,5,10) and the node turned half a turn
                    // about Y, the offset becomes (0,5,-10).
                    mOriginalPosition = mChaseNode.Position +
                            Vector3.TransformNormal(mPositionOffset, mChaseNode.Rotation);
                }
                else
                {
                    mOriginalPosition = mChaseNode.Position + mPositionOffset;
                }
                mLookAtPosition = mChaseNode.Position + mLookAtOffset;
            }
            else
            {
                // With no node, or with chasing turned off, the target is the current position, so
                // the spring has zero displacement and only the damping acts.
                mOriginalPosition = mPosition;
            }

            // A NaN in either point would carry into the spring state and the view matrix, so the
            // method stops here with an exception.
            if (Single.IsNaN(mOriginalPosition.X) || Single.IsNaN(mOriginalPosition.Y) ||
                        Single.IsNaN(mOriginalPosition.Z) || Single.IsNaN(mLookAtPosition.X) || 
                        Single.IsNaN(mLookAtPosition.Y) || Single.IsNaN(mLookAtPosition.Z))
            {
                throw new InvalidOperationException("NaN appears!");
            }
        }

        #endregion

        #region Properties

        public bool IsChaseNode
        {
            get { return mIsChaseNode; }
            set { mIsChaseNode = value; }
        }

        public TSceneNode ChaseNode
        {
            get { return mChaseNode; }
            set
            {
                // Setting a node snaps the camera to it through Reset rather than letting the
                // spring carry it there.
                mChaseNode = value;
                Reset();
            }
        }

        public Vector3 PositionOffset
        {
            get { return mPositionOffset; }
            set { mPositionOffset = value; }
        }

        public Vector3 LookAtOffset
        {
            get { return mLookAtOffset; }
            set { mLookAtOffset = value; }
        }

        public float Stiffness
        {
            get { return mStiffness; }
            set { mStiffness = value; }
        }

        public float Damping
        {
            get { return mDamping; }
            set { mDamping = value; }
        }

        public float Mass
        {
            get { return mMass; }
            set { mMass = value; }
        }

        public bool IsAlwaysLookAtBack
        {
            get { return mIsAlwaysLookAtBack; }
            set { mIsAlwaysLookAtBack = value; }
        }

        public Vector3 LookAtPosition
        {
            get { return mLookAtPosition; }
            set 
            {
                mLookAtPosition = value;
                // Only the flag is set, so UpdateMatrices uses the new point; while a node is
                // chased, CalculatePositions overwrites it on the next Update.
                mIsMatricesOutdated = true;
            }
        }

        #endregion
    }
}
