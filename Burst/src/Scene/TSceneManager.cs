namespace Burst.Scene
{
    /// <summary>
    /// Holds the cameras: Camera always, Camera2 only in split screen, and the one being drawn.
    /// </summary>
    public class TSceneManager
    {
        private TCamera mCamera = new TCamera();
        private TCamera mCamera2;
        private TCamera mActiveCamera;
        private int mActiveCameraID = 1;

        public TSceneManager()
        {
            mActiveCamera = mCamera;
        }

        /// <summary>
        /// Brings each camera's matrices up to date and empties the nodes chosen for it last frame.
        /// </summary>
        public void UpdateSceneGraph(float dt)
        {
            UpdateCamera(mCamera, dt);
            if (mCamera2 != null)
                UpdateCamera(mCamera2, dt);
        }

        private void UpdateCamera(TCamera camera, float dt)
        {
            camera.Update(dt);
            camera.ClearNodes();
        }

        public TCamera Camera
        {
            get { return mCamera; }
            set { mCamera = value; }
        }

        public TCamera Camera2
        {
            get { return mCamera2; }
            set { mCamera2 = value; }
        }

        public TCamera ActiveCamera
        {
            get { return mActiveCamera; }
            set { mActiveCamera = value; }
        }

        public int ActiveCameraID
        {
            get { return mActiveCameraID; }
            set { mActiveCameraID = value; }
        }
    }
}
