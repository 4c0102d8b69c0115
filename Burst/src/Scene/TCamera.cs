/*
 * Camera whose view matrix and frustum are rebuilt lazily from a position and rotation. Setters
 * and the FOV methods only mark the matrices stale, and Update rebuilds them at most once per
 * call. The projection itself is replaced immediately, and the frustum combines the view and
 * projection only at rebuild or in LookAt. The camera also collects entities and point lights,
 * which stay until ClearNodes. TTargetCamera eases its position and look-at point toward targets
 * on each Update and builds its view from those points instead of from the rotation.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Burst.Game;

namespace Burst.Scene
{
    public class TCamera
    {
        #region Properties

        protected Vector3 mPosition = new Vector3(0.0f, 0.0f, 5.0f);
        public Vector3 Position
        {
            get { return mPosition; }
            set
            {
                mPosition = value;
                CommitChange();
            }
        }
        protected Quaternion mRotation = Quaternion.Identity;
        public Quaternion Rotation
        {
            get { return mRotation; }
            set
            {
                mRotation = value;
                CommitChange();
            }
        }

        /// <summary>
        /// Read from the viewport, not from the projection, so the two can differ. The default
        /// 800x600 viewport gives 1.33, matching the constructor's 4/3 projection.
        /// </summary>
        public float AspectRatio
        {
            get { return mViewport.AspectRatio; }
        }

        private float mFieldOfView = MathHelper.ToRadians(45.0f);
        public float FieldOfView
        {
            get { return mFieldOfView; }
        }

        /// <summary>
        /// Near and far distances of the projection set by SetFOV; the viewport keeps its own
        /// depth range of 0 to 1.
        /// </summary>
        private float mNearPlaneDist;
        public float NearPlaneDist
        {
            get { return mNearPlaneDist; }
        }

        private float mFarPlaneDist;
        public float FarPlaneDist
        {
            get { return mFarPlaneDist; }
        }

        /// <summary>
        /// Viewport is a struct, so callers get a copy. The setter does not mark anything stale,
        /// since the projection does not depend on it.
        /// </summary>
        private Viewport mViewport = new Viewport();
        public Viewport Viewport
        {
            get { return mViewport; }
            set { mViewport = value; }
        }

        /// <summary>
        /// Between a setter and the next Update, this still holds the old view.
        /// </summary>
        protected Matrix mView = Matrix.Identity;
        public Matrix View
        {
            get { return mView; }
        }
        protected Matrix mProjection = Matrix.Identity;
        public Matrix Projection
        {
            get { return mProjection; }
        }
        /// <summary>
        /// Starts true, so the first Update builds the view and frustum.
        /// </summary>
        protected bool mIsMatricesOutdated = true;
        /// <summary>
        /// The same frustum object is kept and only its Matrix is reassigned, so a reference taken
        /// from ViewFrustum sees later rebuilds.
        /// </summary>
        protected BoundingFrustum mFrustum = new BoundingFrustum(Matrix.Identity);
        public BoundingFrustum ViewFrustum
        {
            get { return mFrustum; }
        }
        /// <summary>
        /// Returned directly, so callers' changes alter the camera's list. AddEntities appends
        /// without checking for duplicates.
        /// </summary>
        private List<TEntity> mEntitiesToRender = new List<TEntity>();
        public List<TEntity> EntitiesToRender
        {
            get { return mEntitiesToRender; }
        }
        private List<TPointLightNode> mPointLights = new List<TPointLightNode>();
        public List<TPointLightNode> ActivePointLights
        {
            get { return mPointLights; }
        }
        #endregion

        #region Constructors

        public TCamera()
        {
            // Sets the near and far distances to 0.5 and 5000; the viewport depth is 0 to 1.
            SetFOV(MathHelper.ToRadians(45.0f), 4.0f / 3.0f, 0.5f, 5000.0f);

            // X and Y stay at 0.
            mViewport.Width = 800;
            mViewport.Height = 600;
            mViewport.MinDepth = 0;
            mViewport.MaxDepth = 1;
        }
        #endregion

        #region Virtual methods

        /// <summary>
        /// Nothing is rebuilt when the matrices are current, so repeated calls cost only the flag
        /// check.
        /// </summary>
        public virtual void Update(float dt)
        {
            if (mIsMatricesOutdated)
            {
                UpdateMatrices();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the projection immediately and marks the matrices stale, so the frustum is
        /// rebuilt with it at the next Update.
        /// </summary>
        public void SetFOV(float fov, float aspectRatio, float nearPlaneDist, float farPlaneDist)
        {
            Matrix.CreatePerspectiveFieldOfView(fov,
                aspectRatio,
                nearPlaneDist,
                farPlaneDist,
                out mProjection);
            mFieldOfView = fov;
            mNearPlaneDist = nearPlaneDist;
            mFarPlaneDist = farPlaneDist;
            CommitChange();
        }

        /// <summary>
        /// Changes only the projection, and the frustum at the next Update; the field of view and
        /// the near and far values are left as they were.
        /// </summary>
        public void SetFOVOffCenter(float left, float right, float bottom, float top,
            float nearPlaneDist, float farPlaneDist)
        {
            Matrix.CreatePerspectiveOffCenter(left, right, bottom, top,
                nearPlaneDist, farPlaneDist, out mProjection);
            CommitChange();
        }

        /// <summary>
        /// Call this method any time the position, orientation, or angle has changed
        /// </summary>
        public void CommitChange()
        {
            mIsMatricesOutdated = true;
        }

        protected virtual void UpdateMatrices()
        {
            #region Update view and projection matrix

            // The camera's world transform is inverted to get the view. For example, position
            // (0,0,5) with identity rotation yields a view that translates by (0,0,-5).
            Matrix transformation = Matrix.CreateFromQuaternion(mRotation);
            transformation.Translation = mPosition;
            Matrix.Invert(ref transformation, out mView);

            // XNA uses row vectors, so the view is applied before the projection.
            mFrustum.Matrix = mView * mProjection;

            #endregion

            mIsMatricesOutdated = false;
        }

        public void LookAt(Vector3 targetPosition, Vector3 upVector)
        {
            // Builds the view and frustum at once from the current position. The rotation is then
            // recovered from the inverted view with its translation removed, so a later Position
            // change rebuilds the same orientation.
            Matrix transformation = Matrix.CreateLookAt(mPosition, targetPosition, upVector);

            mView = transformation;

            mFrustum.Matrix = mView * mProjection;

            Matrix.Invert(ref transformation, out transformation);
            transformation.Translation = Vector3.Zero;

            mRotation = Quaternion.CreateFromRotationMatrix(transformation);

            // Cleared because the view and frustum were already rebuilt above.
            mIsMatricesOutdated = false;
        }

        public bool IsInCameraFrustum(BoundingBox box)
        {
            // True for boxes only partly inside the frustum as well.
            return mFrustum.Intersects(box);
        }

        public bool IsInCameraFrustum(BoundingSphere sphere)
        {
            return mFrustum.Intersects(sphere);
        }

        public void ClearNodes()
        {
            // Until this runs, entities and lights keep accumulating across calls.
            mEntitiesToRender.Clear();
            mPointLights.Clear();
        }

        public void AddEntities(List<TEntity> entities)
        {
            mEntitiesToRender.AddRange(entities);
        }

        public void AddActivePointLight(TPointLightNode pointLight)
        {
            mPointLights.Add(pointLight);
        }

        #endregion
    }

    #region TTargetCamera

    /// <summary>
    /// Eases its position and look-at point toward targets on each Update; the inherited rotation
    /// plays no part in its view.
    /// </summary>
    public class TTargetCamera : TCamera
    {
        protected Vector3 mTargetPosition;
        protected Vector3 mLookAtPosition;
        protected Vector3 mLookAtTargetPosition;
        /// <summary>
        /// The fraction of the remaining distance covered per Update call, independent of dt. At
        /// 0.5, a gap of 10 shrinks to 5, then 2.5, and so on.
        /// </summary>
        protected float mPositionBlendRatio = 0.5f;
        protected float mLookAtPositionBlendRatio = 0.5f;

        /// <summary>
        /// Current and target points start equal, so nothing eases until a new target is set. The
        /// base constructor has already set a 45 degree, 4/3 projection.
        /// </summary>
        public TTargetCamera(Vector3 position, Vector3 lookAtPosition)
        {
            mPosition = position;
            mTargetPosition = position;
            mLookAtPosition = lookAtPosition;
            mLookAtTargetPosition = lookAtPosition;
        }

        public override void Update(float dt)
        {
            // Positions move first so the rebuild in base.Update sees them.
            UpdatePositions(dt);
            base.Update(dt);
        }

        protected override void UpdateMatrices()
        {
            Vector3 upVector = Vector3.Up;
            // Always looks along the world up vector; the Rotation property has no effect on this
            // view.
            Matrix.CreateLookAt(ref mPosition, ref mLookAtPosition, ref upVector, out mView);
            mFrustum.Matrix = mView * mProjection;
            mIsMatricesOutdated = false;
        }

        private void UpdatePositions(float dt)
        {
            Vector3 currentDir = mTargetPosition - mPosition;
            // A squared distance of 0.01 means the point stops 0.1 units or less from its target.
            // It stays there rather than snapping onto the target.
            if (currentDir.LengthSquared() > 0.01f)
            {
                // Linear blend: with a ratio of 0.5, (0,0,0) toward (10,0,0) gives (5,0,0).
                mPosition = mTargetPosition * mPositionBlendRatio + mPosition * (1 - mPositionBlendRatio);
                mIsMatricesOutdated = true;
            }

            currentDir = mLookAtTargetPosition - mLookAtPosition;
            if (currentDir.LengthSquared() > 0.01f)
            {
                mLookAtPosition = mLookAtTargetPosition * mLookAtPositionBlendRatio +
                    mLookAtPosition * (1 - mLookAtPositionBlendRatio);
                mIsMatricesOutdated = true;
            }
        }

        public void SetPositionAndTargetImmediate(Vector3 position, Vector3 lookAtPosition)
        {
            mTargetPosition = position;
            // Current and target are set together, so the camera jumps with no easing.
            mPosition = position;
            mLookAtPosition = lookAtPosition;
            mLookAtTargetPosition = lookAtPosition;
            mIsMatricesOutdated = true;
        }

        public void SetPositionAndTarget(Vector3 position, Vector3 lookAtPosition)
        {
            // No stale flag is needed here; UpdatePositions sets it once it moves the points.
            mTargetPosition = position;
            mLookAtTargetPosition = lookAtPosition;
        }

        public Vector3 LookAtPosition
        {
            get { return mLookAtPosition; }
            set
            {
                // Moves only the current point; the target is unchanged, so the next Updates ease
                // back toward LookAtTargetPosition.
                mLookAtPosition = value;
                mIsMatricesOutdated = true;
            }
        }

        public Vector3 TargetPosition
        {
            get { return mTargetPosition; }
            set { mTargetPosition = value; }
        }

        public Vector3 LookAtTargetPosition
        {
            get { return mLookAtTargetPosition; }
            set { mLookAtTargetPosition = value; }
        }

        /// <summary>
        /// A ratio of 1 reaches the target in one Update and 0 never moves the camera; values above
        /// 1 overshoot.
        /// </summary>
        public float PositionBlendRatio
        {
            get { return mPositionBlendRatio; }
            set { mPositionBlendRatio = value; }
        }

        public float LookAtPositionBlendRatio
        {
            get { return mLookAtPositionBlendRatio; }
            set { mLookAtPositionBlendRatio = value; }
        }
    }

    #endregion
}
