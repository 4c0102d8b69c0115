/*
 * Base XNA game class that builds and owns the engine's managers and drives each frame. The
 * constructor only sets back buffer preferences and registers the gamer services and storage
 * components. Initialize captures the graphics device and viewport, and Reset builds the content,
 * scene, effect, mesh, render, material and input managers. The game state manager, sprite batch
 * and line manager are made after Reset. Update advances the world (when the active state asks for
 * it), then the scene graph, input and game state. Draw renders the scene and the interface once
 * per camera, and a second camera gives a top/bottom split screen.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Burst.Scene;
using Burst.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Burst.Utility;


namespace Burst.Game
{
    #region TBaseGame

    public class TBaseGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The graphics device does not exist yet, so anything that needs mDevice waits for
        /// Initialize. The width and height end at 1280 by 720; the first pair is overwritten
        /// before use.
        /// </summary>
        public TBaseGame(string windowTitle)
        {
            Window.Title = windowTitle;

            mGraphicsDeviceManager = new GraphicsDeviceManager(this);
            int width = 1024;
            int height = 720;
            width = 1280;
            height = 720;

            mGraphicsDeviceManager.PreferredBackBufferWidth = width;
            mGraphicsDeviceManager.PreferredBackBufferHeight = height;

            // Guide-based features such as the storage device selector need the gamer services
            // component to be registered with the game.
            Components.Add(new GamerServicesComponent(this));

            mStorageDeviceManager = new StorageDeviceManager(this);
            this.Components.Add(mStorageDeviceManager);
            // Both handlers attached below answer Force, for a canceled selector and for a removed
            // device alike; what that answer does is decided by StorageDeviceManager.
            mStorageDeviceManager.PromptForDevice();
            mStorageDeviceManager.DeviceSelectorCanceled +=
                new EventHandler<StorageDeviceEventArgs>(DeviceSelectorCanceled);
            mStorageDeviceManager.DeviceDisconnected +=
                new EventHandler<StorageDeviceEventArgs>(DeviceDisconnected);
        }

        protected override void Initialize()
        {
            // base.Initialize initializes the registered components and calls LoadContent, so the
            // debug font is loaded before any manager below exists; LoadContent must not rely on
            // them.
            base.Initialize();

            mDevice = mGraphicsDeviceManager.GraphicsDevice;
            // Viewport is a struct, so this is a full-screen copy taken now. It must be set before
            // Reset, which hands it to the scene camera and calls SetDefaultRenderStates on
            // mDevice.
            mViewport = mDevice.Viewport;

            Reset();

            // Update and Draw dereference this without a null check, so it has to exist before the
            // first frame; XNA runs Initialize before either of them.
            mGameStateManager = new TGameStateManager(this);

            // DrawDebugText sets this declaration on the device before it begins its SpriteBatch.
            mVertexPositionNormalTextureVertexDeclaration = new VertexDeclaration(
                mDevice, VertexPositionNormalTexture.VertexElements);

            mSpriteBatch = new SpriteBatch(mDevice);

            mLineManager = new TLineManager(mDevice);
        }

        #region Resources

        /// <summary>
        /// ContentSerializerIgnore keeps these runtime objects out of XNA content serialization of
        /// the game.
        /// </summary>
        [ContentSerializerIgnore]
        protected GraphicsDeviceManager mGraphicsDeviceManager = null;

        /// <summary>
        /// Static, so all TBaseGame instances share one device reference; Initialize overwrites it.
        /// </summary>
        [ContentSerializerIgnore]
        protected static GraphicsDevice mDevice = null;

        /// <summary>
        /// Static and replaced by each Reset, after the previous one has unloaded its assets.
        /// </summary>
        [ContentSerializerIgnore]
        protected static ContentManager mContentManager = null;

        [ContentSerializerIgnore]
        protected TCloneContentManager mCloneContentManager = null;

        /// <summary>
        /// Static so IsWindowActive can be read without an instance. It starts true, so the window
        /// counts as active before the first activation event.
        /// </summary>
        [ContentSerializerIgnore]
        protected static bool mIsWindowActive = true;

        [ContentSerializerIgnore]
        protected TSceneManager mSceneManager = null;

        [ContentSerializerIgnore]
        protected TRenderManager mRenderManager = null;

        [ContentSerializerIgnore]
        protected TLineManager mLineManager = null;

        [ContentSerializerIgnore]
        protected TWorldManager mWorldManager = null;

        [ContentSerializerIgnore]
        protected TGameStateManager mGameStateManager = null;

        [ContentSerializerIgnore]
        protected TEffectManager mEffectManager = null;

        [ContentSerializerIgnore]
        protected TMeshManager mMeshManager = null;

        [ContentSerializerIgnore]
        protected TMaterialManager mMaterialManager = null;

        [ContentSerializerIgnore]
        protected TInputManager mInputManager = null;

        [ContentSerializerIgnore]
        protected StorageDeviceManager mStorageDeviceManager = null;

        /// <summary>
        /// Copied from GameTime.IsRunningSlowly at the start of each Draw.
        /// </summary>
        private bool mIsRunningSlow = false;

        [ContentSerializerIgnore]
        protected TSkyBox mSkyBox = null;

        #region Loading Screen
        /// <summary>
        /// Asset names relative to the content root; nothing in this class reads them.
        /// </summary>
        public static string[] sLoadingScreenFiles = {
            @"Texture//inst1",
            @"Texture//inst2",
            @"Texture//inst3",
            @"Texture//inst4",
            @"Texture//inst5",
            @"Texture//inst6",
            @"Texture//inst7"};

        #endregion

        [ContentSerializerIgnore]
        protected SpriteBatch mSpriteBatch = null;

        [ContentSerializerIgnore]
        protected SpriteFont mSpriteFont = null;

        [ContentSerializerIgnore]
        protected Texture2D mLogoTexture = null;

        [ContentSerializerIgnore]
        private VertexDeclaration mVertexPositionNormalTextureVertexDeclaration = null;

        /// <summary>
        /// Draw restores this before clearing, because drawing per camera leaves the device on the
        /// last camera's viewport.
        /// </summary>
        [ContentSerializerIgnore]
        protected Viewport mViewport = new Viewport();

        #endregion

        #region Properties

        public static bool IsWindowActive
        {
            get { return mIsWindowActive; }
        }

        #region Debug String

        /// <summary>
        /// DrawDebugText empties this after drawing it, so callers must set it again every frame to
        /// keep the text on screen.
        /// </summary>
        protected string mDebugString = string.Empty;
        public string DebugString
        {
            get { return mDebugString; }
            set { mDebugString = value; }
        }

        #endregion

        #region World Scale

        public static float sWorldScale = 1.0F;

        #endregion

        #region Camera

        private bool mIsMusicEnabled = true;

        public TCamera ActiveCamera
        {
            get { return mSceneManager.ActiveCamera; }
            set { mSceneManager.ActiveCamera = value; }
        }

        /// <summary>
        /// Starts at 1. SetActiveCamera sets it to 1 or 2 as Draw steps through the cameras, so
        /// after a split-screen frame it reads 2.
        /// </summary>
        protected int mActiveCameraID = 1;
        public int ActiveCameraID
        {
            get { return mActiveCameraID; }
        }

        #endregion

        #region Line Manager

        public TLineManager LineManager
        {
            get { return mLineManager; }
        }

        #endregion

        #region Scene Manager

        public TSceneManager SceneManager
        {
            get { return mSceneManager; }
        }

        #endregion

        #region Render Manager

        public TRenderManager RenderManager
        {
            get { return mRenderManager; }
        }

        #endregion

        #region World Manager

        /// <summary>
        /// Reset sets this back to null, and Update skips the world while it is null.
        /// </summary>
        public TWorldManager WorldManager
        {
            get { return mWorldManager; }
            set { mWorldManager = value; }
        }

        #endregion

        #region Game State Manager

        public TGameStateManager GameStateManager
        {
            get { return mGameStateManager; }
        }

        #endregion

        #region Effect Manager

        public TEffectManager EffectManager
        {
            get { return mEffectManager; }
        }

        #endregion

        #region Material Manager
        public TMaterialManager MaterialManager
        {
            get { return mMaterialManager; }
        }

        #endregion

        #region Mesh Manager
        public TMeshManager MeshManager
        {
            get { return mMeshManager; }
        }

        #endregion

        #region Input Manager

        public TInputManager InputManager
        {
            get { return mInputManager; }
        }
        #endregion

        #region Content Manager

        public ContentManager ContentManager
        {
            get { return mContentManager; }
        }

        /// <summary>
        /// Built by Reset next to ContentManager, with the same "Content" root directory.
        /// </summary>
        public ContentManager CloneContentManager
        {
            get { return mCloneContentManager; }
        }

        #endregion

        #region Storage Device Manager

        [ContentSerializerIgnore]
        public StorageDeviceManager StorageDeviceManager
        {
            get { return mStorageDeviceManager; }
        }

        #endregion

        #region SkyBox

        public TSkyBox SkyBox
        {
            get { return mSkyBox; }
            set { mSkyBox = value; }
        }

        #endregion

        #region SpriteBatch
        public SpriteBatch SpriteBatch
        {
            get { return mSpriteBatch; }
            set { mSpriteBatch = value; }
        }

        public SpriteFont SpriteFont
        {
            get { return mSpriteFont; }
        }

        #endregion

        #region IsRunningSlow

        /// <summary>
        /// Holds the value read during the most recent Draw.
        /// </summary>
        public bool IsRunningSlow
        {
            get { return mIsRunningSlow; }
        }

        #endregion

        #region Viewport

        /// <summary>
        /// The full-screen copy taken at Initialize, not the active camera's viewport.
        /// </summary>
        public Viewport Viewport
        {
            get { return mViewport; }
        }

        #endregion

        #region Loading Screen Texture

        /// <summary>
        /// DrawLogoTexture reads this without a check, so it must be non-null before that call.
        /// </summary>
        public Texture2D LogoTexture
        {
            get { return mLogoTexture; }
        }

        #endregion

        #region DebugStringColor
        // Default to White;
        protected Color mDebugStringColor = Color.White;
        public Color DebugStringColor
        {
            get { return mDebugStringColor; }
            set { mDebugStringColor = value; }
        }
        #endregion

        #region IsMusicEnabled

        public bool IsMusicEnabled
        {
            get { return mIsMusicEnabled; }
            // Disabling stops the current song at once. Enabling starts nothing; a later PlayMusic
            // call is needed.
            set
            {
                mIsMusicEnabled = value;

                if (!mIsMusicEnabled)
                    MediaPlayer.Stop();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Rebuilds the per-session managers; mDevice and mViewport must be set first. Only the old
        /// content manager is unloaded; the other replaced managers are simply dropped. The game
        /// state manager, sprite batch and line manager are not touched, so they survive a reset.
        /// </summary>
        public void Reset()
        {
            if (mContentManager != null)
                mContentManager.Unload();
            // The same root directory that LoadContent sets on Game.Content.
            mContentManager = new ContentManager(Services, "Content");
            mCloneContentManager = new TCloneContentManager(Services, "Content");
            mSceneManager = new TSceneManager();
            mSceneManager.Camera.Viewport = mViewport;

            // These three use Game.Content rather than the manager just created, so their assets
            // are not released by the Unload at the start of the next Reset. The material manager
            // needs the effect and render managers, so it is built after them.
            mEffectManager = new TEffectManager(Content);
            mMeshManager = new TMeshManager(Content);
            mRenderManager = new TRenderManager(this);
            mMaterialManager = new TMaterialManager(Content, mEffectManager, mRenderManager);

            mDebugString = string.Empty;
            mWorldManager = null;
            mInputManager = new TInputManager();

            SetDefaultRenderStates();

            // Forces a collection so the managers dropped above are reclaimed here rather than
            // later during play.
            GC.Collect();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            // The root is set after base.LoadContent and before the font load that depends on it.
            Content.RootDirectory = "Content";

            // Load a font for debug info
            mSpriteFont = Content.Load<SpriteFont>("Arial");
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            base.OnActivated(sender, args);
            // Static, so IsWindowActive reports the state of the most recent activation or
            // deactivation event.
            mIsWindowActive = true;
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            base.OnDeactivated(sender, args);
            mIsWindowActive = false;
        }

        /// <summary>
        /// Order: scene for each camera, debug text, post effects, interface for each camera, then
        /// the state's PostDraw. Any exception thrown in these steps is caught and written to the
        /// error output, and base.Draw still runs.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            try
            {
                float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // For profiling purposes.
                mIsRunningSlow = gameTime.IsRunningSlowly;

                #region Draw Scene
                // Until the active state reports a started game, no scene pass runs and nothing is
                // cleared here.
                if (mGameStateManager.ActiveGameState.IsGameStarted)
                {
                    // Puts the device back on the full-screen viewport, which the previous frame
                    // left on the last camera's viewport.
                    mDevice.Viewport = mViewport;
                    mRenderManager.Clear();

                    DrawSceneByCamera(dt, SceneManager.Camera, 1);
                    // Camera2 is null until SetCamera2 is called, so a single camera means one
                    // pass.
                    if (mSceneManager.Camera2 != null)
                    {
                        DrawSceneByCamera(dt, SceneManager.Camera2, 2);
                    }


                    // Runs once, after every camera has drawn its scene.
                    mRenderManager.EndDrawScene();
                }

                // Draw the debug info -- for development phase
                DrawDebugText();
                #endregion

                #region Screen Effect
                if (mGameStateManager.ActiveGameState.IsGameStarted && mGameStateManager.ActiveGameState.IsGameStarted)
                    mRenderManager.PostDraw(dt);
                #endregion

                #region Draw Interface
                if (mGameStateManager.ActiveGameState.IsGameStarted)
                {
                    DrawInterfaceByCamera(dt, SceneManager.Camera, 1);
                    if (mSceneManager.Camera2 != null)
                    {
                        DrawInterfaceByCamera(dt, SceneManager.Camera2, 2);
                    }
                }
                #endregion

                // Runs every frame whether or not the game has started, as long as no earlier step
                // threw.
                mGameStateManager.ActiveGameState.PostDraw(dt);            
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }

            base.Draw(gameTime);
        }

        #region Draw Helper

        /// <summary>
        /// The game, the scene manager and the device viewport must all agree on the active camera,
        /// because drawing code and GetScreenPosition read it from them.
        /// </summary>
        private void SetActiveCamera(TCamera camera, int cameraID)
        {
            mActiveCameraID = cameraID;
            mSceneManager.ActiveCamera = camera;
            mSceneManager.ActiveCameraID = cameraID;
            mDevice.Viewport = camera.Viewport;
        }

        private void DrawSceneByCamera(float dt, TCamera camera, int drawID)
        {
            SetActiveCamera(camera, drawID);

            if (mGameStateManager.ActiveGameState.IsGameStarted)
            {
                // Render the world
                mRenderManager.DrawScene(dt, mSkyBox);

                // The active state draws after the world for the same camera and viewport.
                mGameStateManager.Draw(dt);
            }
        }

        private void DrawInterfaceByCamera(float dt, TCamera camera, int drawID)
        {
            SetActiveCamera(camera, drawID);
            mGameStateManager.DrawInterface(dt);
        }

        #endregion

        protected override void Update(GameTime gameTime)
        {
            // Components such as the storage and gamer services ones are updated even while the
            // window is inactive.
            base.Update(gameTime);

            // With the window unfocused, the world, scene graph, input and game state all stay
            // frozen while Draw still runs.
            if (!IsActive)
                return;

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Update world if exist
            if (mWorldManager != null && mGameStateManager.ActiveGameState.NeedUpdateWorld())
            {                
                mWorldManager.Update(dt);
            }

            mSceneManager.UpdateSceneGraph(dt);

            // Input is read before the game state update, so the state acts on this frame's input.
            mInputManager.Update(dt);

            mGameStateManager.Update(dt);
        }

        #region Device manager handling code

        protected void DrawDebugText()
        {
            // draw debug text
            if (mDebugString.Length > 0)
            {
                // The device declaration is set before the SpriteBatch begins.
                mDevice.VertexDeclaration = mVertexPositionNormalTextureVertexDeclaration;

                // Start SpriteBatch with custom renderstates
                mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate,
                                   SaveStateMode.SaveState);
                // Drawn at (10, 10) in whatever viewport the device holds. After a split-screen
                // scene pass that is camera 2's lower half, so on a 720-high back buffer the text
                // appears at y = 360 + 10.
                mSpriteBatch.DrawString(mSpriteFont, mDebugString, new Vector2(10f, 10f), mDebugStringColor);
                mSpriteBatch.End();

                mDebugString = string.Empty;
            }
        }

        public void PlayMusic(string fileName)
        {
            // Stops first in both cases, so a call with music disabled still silences any song
            // that is playing.
            MediaPlayer.Stop();

            if (mIsMusicEnabled)
            {
                // Loaded through the static content manager, so the song is released by the next
                // Reset.
                Song song = ContentManager.Load<Song>(fileName);
                MediaPlayer.Play(song);
                MediaPlayer.Volume = 0.5F;
                MediaPlayer.IsRepeating = true;
            }
        }

        public void StopMusic()
        {
            MediaPlayer.Stop();
        }

        public void SetCamera1(TCamera camera)
        {
            // Assigning Camera here means the split branch below sets up both the new camera 1 and
            // the existing camera 2.
            mSceneManager.Camera = camera;

            if (mSceneManager.Camera2 != null)
            {
                // Already in split screen
                SetupSplitCamera();
            }
            else
            {
                // Normal camera -> full screen
                Viewport viewport = new Viewport();
                // X and Y stay at the struct default of 0, so the viewport covers the whole back
                // buffer. Only the viewport is set; the camera's projection and aspect stay as the
                // camera already has them.
                viewport.Width = mDevice.PresentationParameters.BackBufferWidth;
                viewport.Height = mDevice.PresentationParameters.BackBufferHeight;
                // The viewport depth range is 0 to 1; the camera's near and far distances stay in
                // its projection.
                viewport.MinDepth = 0;
                viewport.MaxDepth = 1;
                mSceneManager.Camera.Viewport = viewport;

            }

            // Makes the scene manager's active camera the new one before the next Draw.
            ActiveCamera = camera;
        }

        public void SetCamera2(TCamera camera)
        {
            // From here on Camera2 is non-null, which switches Draw and SetCamera1 to the split
            // path. SetupSplitCamera also reads Camera, so camera 1 must already be set.
            mSceneManager.Camera2 = camera;
            SetupSplitCamera();
        }

        /// <summary>
        /// Both cameras share one projection, whose aspect is that of the half screen (1280/360
        /// gives about 3.56). Camera 1 draws to the top half, camera 2 to the bottom half.
        /// </summary>
        public void SetupSplitCamera()
        {
            float fov = MathHelper.ToRadians(45f);
            float nearC = 0.5F;
            float farC = 5000.0f;
            // The height is halved with integer division before the float divide, so an odd height
            // rounds down; for example, 721 gives 360.
            float aspect = (float)mDevice.PresentationParameters.BackBufferWidth / (mDevice.PresentationParameters.BackBufferHeight / 2);
            mSceneManager.Camera.SetFOV(fov, aspect, nearC, farC);
            mSceneManager.Camera2.SetFOV(fov, aspect, nearC, farC);

            // Create a split screen render targets.
            int width = mDevice.PresentationParameters.BackBufferWidth;
            int height = mDevice.PresentationParameters.BackBufferHeight / 2;

            // X and Y start at 0, so camera 1 covers the top half.
            Viewport viewport = new Viewport();
            viewport.Width = width;
            viewport.Height = height;
            viewport.MinDepth = 0;
            viewport.MaxDepth = 1;
            mSceneManager.Camera.Viewport = viewport;

            // Viewport is a struct, so camera 1 already holds its own copy with Y = 0. Changing Y
            // here only affects the copy given to camera 2, for example Y = 360 on a 720 back
            // buffer.
            viewport.Y = height;
            mSceneManager.Camera2.Viewport = viewport;

            // Called after both viewports are set.
            mRenderManager.CreateSplitRenderTargets();
        }

        /// <summary>
        /// Sets our preferred rendering states
        /// </summary>
        public void SetDefaultRenderStates()
        {
            mDevice.RenderState.DepthBufferEnable = true;
            mDevice.RenderState.DepthBufferWriteEnable = true;
            mDevice.RenderState.AlphaBlendEnable = true;
            mDevice.RenderState.BlendFunction = BlendFunction.Add;
            mDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            mDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            // With XNA's clockwise front faces, this culls back faces.
            mDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            mDevice.RenderState.StencilEnable = false;
            // An alpha test of Greater than 0 discards fully transparent pixels, so they write
            // neither colour nor depth.
            mDevice.RenderState.AlphaTestEnable = true;
            mDevice.RenderState.ReferenceAlpha = 0;
            mDevice.RenderState.AlphaFunction = CompareFunction.Greater;
        }


        #endregion

        /// <summary>
        /// As a PreparingDeviceSettings handler, it replaces the preferred size with the desktop's
        /// current display mode, refresh rate and format, and asks for full screen.
        /// </summary>
        private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {

            int width = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            int height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            int refreshRate = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.RefreshRate;

            SurfaceFormat surfaceFormat = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format;

            e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat = surfaceFormat;
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = height;
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = width;
            e.GraphicsDeviceInformation.PresentationParameters.FullScreenRefreshRateInHz = refreshRate;
            e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = true;
        }

        /// <summary>
        /// Renders logo in the very beginning of the game.
        /// </summary>
        public void DrawLogoTexture()
        {
            // Centering uses integer division before the conversion to float. For example, a
            // 512-wide logo on 1280 gives x = 384, and an odd difference rounds toward zero.
            int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
            int height = GraphicsDevice.PresentationParameters.BackBufferHeight;

            SpriteBatch.Begin(
                SpriteBlendMode.AlphaBlend,
                SpriteSortMode.Deferred,
                SaveStateMode.SaveState);

            SpriteBatch.Draw(mLogoTexture,
                new Vector2((width - mLogoTexture.Width) / 2, (height - mLogoTexture.Height) / 2),
                Color.White);

            SpriteBatch.End();
        }

        public void SetResolution(int width, int height)
        {
            // Only the preferences change; they take effect when the GraphicsDeviceManager applies
            // changes. The camera viewports and mViewport are not updated here.
            mGraphicsDeviceManager.PreferredBackBufferWidth = width;
            mGraphicsDeviceManager.PreferredBackBufferHeight = height;
        }

        /// <summary>
        /// Gets the screen position of the passed 3d vector.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="worldTransform"></param>
        /// <param name="drawPosition"></param>
        public void GetScreenPosition(ref Vector3 offset, ref Matrix worldTransform, out Vector3 drawPosition)
        {
            // Uses the device's current viewport and the active camera. During per-camera drawing,
            // the resulting X and Y are back-buffer pixels inside that camera's part, and Z is
            // depth in the viewport's 0 to 1 range. Passing by ref avoids copying the matrices.
            drawPosition = mDevice.Viewport.Project(offset,
                mSceneManager.ActiveCamera.Projection,
                mSceneManager.ActiveCamera.View,
                worldTransform);
        }

        public Vector3 GetScreenPosition(Vector3 offset, Matrix worldTransform)
        {
            // Same projection as the ref overload, with the vector and matrix passed by value.
            return mDevice.Viewport.Project(offset,
                mSceneManager.ActiveCamera.Projection,
                mSceneManager.ActiveCamera.View,
                worldTransform);
        }

        #region Storage

        private void DeviceDisconnected(object sender, StorageDeviceEventArgs e)
        {
            // Answers Force for a disconnected device, the same answer as for a canceled selector.
            e.EventResponse = StorageDeviceSelectorEventResponse.Force;
        }

        private void DeviceSelectorCanceled(object sender, StorageDeviceEventArgs e)
        {
            e.EventResponse = StorageDeviceSelectorEventResponse.Force;
        }

        #endregion
    }

    #endregion

}
