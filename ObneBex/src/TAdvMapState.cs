/*
 * Runs the adventure map screen. OnEnter loads the background, interface texture and font, builds
 * a menu of four altar buttons and a three-emitter star particle effect, and turns on the parts
 * unlocked by the tower clear levels in TSaveData. Each frame, Update feeds the GUI manager, plays
 * interface cues and goes back to the title state on cancel, while the particles keep animating.
 * DrawInterface draws the cropped background, a focus highlight, the GUI and then the particles.
 * Pressing an altar button hands control to TAltarSetupState, using that button's UserIndex as the
 * altar type.
 */
namespace ObneBex.Game
{
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Storage;

    using Burst.Audio;
    using Burst.Game;
    using Burst.Graphics;
    using Burst.GUI;

    public class TAdvMapState : TGameState
    {
        // Graphics
        private SpriteBatch mSpriteBatch;

        // Texture & Skin
        private Texture2D mBackgroundTexture;
        private Texture2D mInterfaceTexture;
        private SpriteFont mFont;

        private Viewport mViewport;

        private Vector2 mMargin = new Vector2(20, 20);



        /// <summary>
        /// Viewport centre in pixels. OnEnter sets it before SetupGUI runs, because SetupGUI places
        /// every button relative to it.
        /// </summary>
        private Vector2 mCenter;

        // Source Rect
        private Rectangle mBackgroundSrcRect;


        // GUI
        private TGUILayout mMainPageLayout;

        /// <summary>
        /// View and projection used only by the particle system. SetupParticleSystem builds them so
        /// that world x runs from 0 to the viewport width and world y runs from 0 at the top down
        /// to minus the height at the bottom.
        /// </summary>
        private Matrix mView2D;
        private Matrix mProjection2D;

        // ParticleSystems
        private TParticleSystem mParticleSystem;
        /// <summary>
        /// Holds the three emitters in the order SetupParticleSystem adds them, so indexes 0, 1 and
        /// 2 line up with TowerClearLevel entries 0, 1 and 2 in OnEnter.
        /// </summary>
        private List<TParticleEmitter> mParticleEmitters = new List<TParticleEmitter>();

        public TAdvMapState() : base() { }

        #region Game Flow
        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            TBaseGame baseGame = BaseGame;
            mSpriteBatch = new SpriteBatch(baseGame.GraphicsDevice);

            mFont = baseGame.ContentManager.Load<SpriteFont>("Arial");
            mBackgroundTexture = baseGame.ContentManager.Load<Texture2D>("Background/Bkgd_Adv");

            mInterfaceTexture = baseGame.Content.Load<Texture2D>("Texture//inGame_HD");

            mViewport = baseGame.Viewport;


            mCenter = new Vector2(mViewport.Width / 2, mViewport.Height / 2);

            Rectangle rect = new Rectangle(0, 0, mViewport.Width, mViewport.Height);
            // Crops a viewport-sized window from the middle of the background texture. For
            // example, a 2048x1024 texture and a 1280x720 viewport give a source rectangle at
            // (384, 152) of size 1280x720, which DrawInterface stretches over the whole screen.
            mBackgroundSrcRect = new Rectangle(
                mBackgroundTexture.Width / 2 - rect.Width / 2,
                mBackgroundTexture.Height / 2 - rect.Height / 2,
                rect.Width,
                rect.Height);




            // SetupGUI reads mCenter, so the centre must be computed first. SetupParticleSystem
            // must come before the loop below, which indexes mParticleEmitters.
            SetupGUI();
            SetupParticleSystem();

            // enable emitters if player has cleared tower
            for (int tapeIndex = 0; tapeIndex < 3; ++tapeIndex)
            {
                // A tower counts as cleared at clear level 4 or more. SetupGUI uses the same
                // threshold, applied to all three towers, to unlock the Altar Of End button.
                if (TSaveData.HighScoreData.TowerClearLevel[tapeIndex] >= 4)
                {
                    mParticleEmitters[tapeIndex].IsEnabled = true;
                }
            }


            mIsGameStarted = true;
        }

        public override void OnExit()
        {
            base.OnExit();
            // OnEnter creates a new sprite batch on every entry, so the one disposed here is never
            // used again by this state.
            mSpriteBatch.Dispose();
        }

        public override void Update(float dt)
        {
            // While the state is exiting, GUI input and the cancel check are skipped, but the
            // particle system below still advances, so the effect keeps moving.
            if (!mIsGameExiting)
            {
                mGuiManager.Update(dt);

                // Called after the GUI update so it sees the focus and action flags for the
                // current frame.
                ProcessGuiSound();


                if (HasCancelSignal())
                {
                    // Cancel goes back to a fresh title state instead of an earlier one.
                    mGameStateManager.SetActiveGameState(new TTitleState());
                }
            }


            mParticleSystem.Update(dt);
        }
        #endregion

        #region Draw

        public override void Draw(float dt)
        {
            base.Draw(dt);
        }

        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);

            mSpriteBatch.Begin();
            // The background is stretched over the whole viewport from the centred crop in
            // mBackgroundSrcRect. The focus bars are drawn in the same batch afterwards, so they
            // sit on top of it.
            mSpriteBatch.Draw(mBackgroundTexture, new Rectangle(0, 0, mViewport.Width, mViewport.Height), mBackgroundSrcRect, Color.White);

            DrawFocusButton();

            mSpriteBatch.End();

            // Gui
            mGuiManager.Draw(dt);

            // Draw Particle
            mParticleSystem.Draw(ref mView2D, ref mProjection2D);
        }
        #endregion

        #region Input Signal
        /// <summary>
        /// Reports a confirm press: A on any of the four gamepads, or Z or Enter on the keyboard.
        /// The keyboard keys count only while gamepad one is disconnected.
        /// </summary>
        private bool HasNextSignal()
        {
            TInputManager input = BaseGame.InputManager;

            for (int i = 0; i < 4; ++i)
            {
                if (input.HasButtonPressed((PlayerIndex)i, Buttons.A))
                {
                    return true;
                }
            }

            // Keyboard input is ignored whenever the first gamepad is connected, even if that pad
            // is idle.
            if (!input.CurrentGamePadStates[(int)PlayerIndex.One].IsConnected)
            {
                if (input.HasKeyPressed(Keys.Z) ||
                    input.HasKeyPressed(Keys.Enter))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same rule as HasNextSignal but for cancel: B on any of the four gamepads, or Escape only
        /// while gamepad one is disconnected.
        /// </summary>
        private bool HasCancelSignal()
        {
            TInputManager input = BaseGame.InputManager;

            for (int i = 0; i < 4; ++i)
            {
                if (input.HasButtonPressed((PlayerIndex)i, Buttons.B))
                {
                    return true;
                }
            }

            if (!input.CurrentGamePadStates[(int)PlayerIndex.One].IsConnected)
            {
                if (input.HasKeyPressed(Keys.Escape))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region GUI

        /// <summary>
        /// Builds two button groups in one layout: the first holds the Score, Gem and Combo altars,
        /// and the second holds only the Altar Of End. Every button uses the bound named "Black".
        /// OnAltarPressed later casts each button's UserIndex to TAltarType, so the values 0 to 3
        /// must match that enum's order.
        /// </summary>
        private void SetupGUI()
        {
            mGuiManager.LoadFont("Arial");
            mGuiManager.AddSkin("Texture/inGame_HD");
            mGuiManager.AddButtonBound("Black", new Rectangle[] { TRect.sRects[(int)TRect.TRectType.Black] });


            mMainPageLayout = new TGUILayout(mGuiManager);

            TButtonGroup buttonGroup = new TButtonGroup();
            mMainPageLayout.AddButtonGroup(buttonGroup);
            buttonGroup.ButtonDirection = TButtonDirection.Horizontal;

            Point buttonSize = new Point(280, 60);
            // Buttons are 280x60 and placed relative to the centre. With a 1280x720 viewport the
            // centre is (640, 360), so Score sits at (500, 410), Gem at (800, 360), Combo at (200,
            // 360) and End at (500, 160).
            Point firstButtonBase = new Point((int)mCenter.X - buttonSize.X / 2, (int)mCenter.Y + 50);

            TButton button = new TButton(mGuiManager, "Black", new Rectangle(firstButtonBase.X, firstButtonBase.Y, buttonSize.X, buttonSize.Y), 1, "Altar Of Score");
            buttonGroup.AddButton(button);
            button.UserIndex = 1;
            button.PressEvent += OnAltarPressed;

            button = new TButton(mGuiManager, "Black", new Rectangle(firstButtonBase.X + 300,
                firstButtonBase.Y - 50, buttonSize.X, buttonSize.Y), 1, "Altar Of Gem");
            buttonGroup.AddButton(button);
            button.UserIndex = 2;
            button.PressEvent += OnAltarPressed;

            button = new TButton(mGuiManager, "Black", new Rectangle(firstButtonBase.X - 300,
                firstButtonBase.Y - 50, buttonSize.X, buttonSize.Y), 1, "Altar Of Combo");
            buttonGroup.AddButton(button);
            button.UserIndex = 0;
            button.PressEvent += OnAltarPressed;




            buttonGroup = new TButtonGroup();
            mMainPageLayout.AddButtonGroup(buttonGroup);
            buttonGroup.ButtonDirection = TButtonDirection.Horizontal;

            button = new TButton(mGuiManager, "Black", new Rectangle(firstButtonBase.X,
                firstButtonBase.Y - 250, buttonSize.X, buttonSize.Y), 1, "Altar Of End");
            buttonGroup.AddButton(button);
            button.UserIndex = 3;
            button.PressEvent += OnAltarPressed;

            // mush clear 1-3 tower
            if ( TSaveData.HighScoreData.TowerClearLevel[0] < 4 ||
                TSaveData.HighScoreData.TowerClearLevel[1] < 4 ||
                TSaveData.HighScoreData.TowerClearLevel[2] < 4)
            {
                // Altar Of End stays visible but disabled until all three towers reach clear level
                // 4. When it is confirmed while disabled, ProcessGuiSound plays a different cue.
                button.IsEnabled = false;
            }


            mGuiManager.GUILayout = mMainPageLayout;

            // Focus starts in group 0, which holds the three altar buttons, not in the Altar Of
            // End group.
            mMainPageLayout.FocusGroup(0);
        }


        /// <summary>
        /// Marks the focused button with two 5-pixel aquamarine bars as wide as the button: one
        /// just above its top edge and one starting at its bottom edge. A button at y 410 with
        /// height 60 gets bars covering y 405 to 410 and 470 to 475. Must be called between Begin
        /// and End of mSpriteBatch.
        /// </summary>
        private void DrawFocusButton()
        {
            if (mGuiManager.GUILayout != null)
            {
                var button = mGuiManager.GUILayout.CurrentFocusButton;

                if (button != null)
                {
                    Rectangle rect = button.DestRect;


                    int margin = 5;
                    Color color = Color.Aquamarine;
                    Rectangle focusRect = new Rectangle(rect.Left, rect.Top - margin, rect.Width, margin);
                    mSpriteBatch.Draw(mInterfaceTexture, focusRect, TRect.sRects[(int)TRect.TRectType.White], color);

                    focusRect.Y = rect.Bottom;
                    mSpriteBatch.Draw(mInterfaceTexture, focusRect, TRect.sRects[(int)TRect.TRectType.White], color);


                }
            }
        }

        /// <summary>
        /// Plays interface cues based on the GUI manager's flags, and plays nothing when no button
        /// has focus. On confirm, the cue depends on whether the focused button is enabled, so
        /// pressing a locked Altar Of End gives a distinct sound.
        /// </summary>
        protected void ProcessGuiSound()
        {
            if (mGuiManager.GUILayout == null ||
                mGuiManager.GUILayout.CurrentFocusButton == null)
            {
                return;
            }




            if (mGuiManager.HasMoveFocus())
            {
                TAudioManager.PlayCue2D("Se_10");
            }

            if (mGuiManager.mHasCancelAction)
            {
                TAudioManager.PlayCue2D("Se_12");
            }

            if (mGuiManager.mHasConfirmAction && mGuiManager.GUILayout != null && mGuiManager.GUILayout.CurrentFocusButton != null)
            {
                if (mGuiManager.GUILayout.CurrentFocusButton.IsEnabled)
                {
                    TAudioManager.PlayCue2D("Se_11");
                }
                else
                {
                    TAudioManager.PlayCue2D("Se_14");
                }
            }
        }

        #endregion
        #region ParticleSystem

        /// <summary>
        /// Builds a point particle system with additive blending (source alpha added onto the
        /// destination at full weight), then three ring-mode emitters at fixed offsets around the
        /// screen centre. Emitter 1 is configured fully and starts disabled. Emitters 2 and 3 are
        /// constructed from the previous emitter, and only their position and colours are set here.
        /// </summary>
        private void SetupParticleSystem()
        {
            TBaseGame baseGame = BaseGame;

            int w = baseGame.Viewport.Width;
            int h = baseGame.Viewport.Height;

            mView2D = Matrix.CreateLookAt(new Vector3(0.0f, 0.0f, 1.0f), Vector3.Zero, Vector3.Up);

            // The camera sits at z = 1, looks at the origin and has y up. The projection maps x
            // 0..w and y -h..0 to the screen, so a world point (x, -y) appears at pixel (x, y).
            mProjection2D = Matrix.CreateOrthographicOffCenter(0, w, -h, 0, 1, 50);


            mParticleSystem = new TPointParticleSystem(baseGame.GraphicsDevice, baseGame.ContentManager, 1000);
            mParticleSystem.DiffuseTexture = baseGame.ContentManager.Load<Texture2D>("Texture//Particle//Star2");

            mParticleSystem.AlphaBlendFunction = BlendFunction.Add;
            mParticleSystem.SrcBlend = Blend.SourceAlpha;
            mParticleSystem.DestBlend = Blend.One;



            // Emiiter 1
            TParticleEmitter emitter = new TParticleEmitter(new Vector3(w / 2 - 88, (-h / 2) + 58, 0));
            // With a 1280x720 viewport this emitter sits at world (552, -302), which is pixel
            // (552, 302): 88 pixels left of the centre and 58 pixels above it.
            mParticleEmitters.Add(emitter);
            mParticleSystem.AddEmitter(emitter);


            emitter.StartColor = Color.Tomato;
            emitter.EndColor = Color.Orange;

            emitter.Velocity1 = new Vector3(-1.0f, 50.0f, 0.0f);
            emitter.Velocity2 = new Vector3(1.0f, 1.0f, 0.0f);
            // Vector3.Down points toward the bottom of the screen in this y-up space.
            emitter.Acceleration = Vector3.Down * 5;

            emitter.Life1 = 0.3f;
            emitter.Life2 = 1.3f;

            emitter.Size1 = 2.5f;
            emitter.Size2 = 30.8f;

            emitter.EmitCount = 2;
            emitter.EmitMode = TEmitMode.RingMode;

            emitter.Radius1 = 0.05f;
            emitter.Radius2 = 0.2f;

            emitter.AngularSpeed1 = 0.5f;
            emitter.AngularSpeed2 = 3.0f;

            emitter.IsFadeOut = true;
            emitter.FadeOutFactor = 0.3f;


            // Starts disabled; OnEnter enables it only when tower 0 has been cleared.
            emitter.IsEnabled = false;
            emitter.HasRotation = true;

            // Emitter 2
            emitter = new TParticleEmitter(emitter);
            // Centred horizontally and 38 pixels above the screen centre, so it sits 20 pixels
            // higher than the two side emitters.
            emitter.Position = new Vector3(w / 2, (-h / 2) + 38, 0);
            mParticleEmitters.Add(emitter);
            mParticleSystem.AddEmitter(emitter);

            emitter.StartColor = Color.Aqua;
            emitter.EndColor = Color.Aquamarine;

            // Emitter 3
            emitter = new TParticleEmitter(emitter);
            emitter.Position = new Vector3(w / 2 + 86, (-h / 2) + 58, 0);
            mParticleEmitters.Add(emitter);
            mParticleSystem.AddEmitter(emitter);

            emitter.StartColor = Color.LawnGreen;
            emitter.EndColor = Color.GreenYellow;
        }
        #endregion

        #region GUI
        /// <summary>
        /// Shared handler for all four altar buttons. The button's UserIndex selects the TAltarType
        /// passed to a new TAltarSetupState, which becomes the active state.
        /// </summary>
        private void OnAltarPressed(TButton button, PlayerIndex playerIndex)
        {
            mGameStateManager.SetActiveGameState(new TAltarSetupState((TAltarType)button.UserIndex));
        }

        #endregion
    }
}
