/*
 * Runs one match between two teams of grids: it sets up players, layout, particles, pause menu,
 * music and background on entry, then drives a countdown, the controllers and the world every
 * frame until a team loses or time runs out. Setup order matters: players must exist before the
 * grids are placed and given their emitters and messenger, and the sprite batch and messenger must
 * exist before the objects that keep them. Escape or any pad's Start toggles a pause menu; while
 * paused, nothing but the menu advances. Drawing puts background, grids and messages in one sprite
 * batch, then particles with their own 2D matrices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Burst.Audio;
using Burst.Game;
using Burst.Graphics;
using Burst.GUI;

namespace ObneBex.Game
{
    public class TBattleState : TGameState
    {
        #region Public Function
        /// <summary>
        /// Setup order is fixed: SetupPlayers fills the world that SetupInterfaceLowRes indexes;
        /// mSpriteBatch must exist before that call because the grid renderer is built with it;
        /// mMessenger must exist before SetupParticleSystem, which hands it to every player.
        /// </summary>
        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            TBaseGame aBaseGame = BaseGame;
            mViewport = aBaseGame.Viewport;

            // Tick count is truncated to int for the seed; the same generator then seeds every
            // player and picks the background and music track.
            mRandom = new Random((int)DateTime.Now.Ticks);

            mWorld = new TWorld();

            SetupPlayers();

            mSpriteBatch = new SpriteBatch(aBaseGame.GraphicsDevice);
            SetupInterfaceLowRes();

            mMessenger = new TMessenger(mSpriteBatch, mInterfaceTexture);

            SetupParticleSystem();

            mFont = aBaseGame.ContentManager.Load<SpriteFont>("Arial");

            mIsGameStarted = true;

            // Each player gets one target on the other team. With two a side, L0 and R0 target
            // each other, L1 targets R1 and R1 targets L1; with two against one, L1 and L0 both
            // target R0. The left team must have a player whenever the right team does.
            List<TPlayer> leftTeam = mWorld.GetPlayers(0);
            List<TPlayer> rightTeam = mWorld.GetPlayers(1);

            // Init Target AI 
            if (rightTeam.Count > 0 )
            {
                // init 1 v 1
                leftTeam[0].InitTargetPlayer(rightTeam[0]);
                rightTeam[0].InitTargetPlayer(leftTeam[0]);

                // init 2v1
                if (leftTeam.Count > 1)
                {
                    if (rightTeam.Count > 1)
                    {
                        leftTeam[1].InitTargetPlayer(rightTeam[1]);
                    }
                    else
                    {
                        leftTeam[1].InitTargetPlayer(rightTeam[0]);
                    }
                }


                if (rightTeam.Count > 1)
                {
                    if (leftTeam.Count > 1)
                    {
                        rightTeam[1].InitTargetPlayer(leftTeam[1]);
                    }
                    else
                    {
                        rightTeam[1].InitTargetPlayer(leftTeam[0]);
                    }
                }
            }
            // end Init Target

            // At least 4 seconds Count down.
            StartCountDown(4f);

            // Builds the pause layout; the next line keeps it hidden so the match opens unpaused
            // with no menu.
            SetupGUI();

            mGuiManager.GUILayout = null;

            // Random.Next excludes its upper bound, so any of the three entries of sMusicFile can
            // be picked.
            mMusicFileName = sMusicFile[mRandom.Next(0, sMusicFile.Length )];
            aBaseGame.PlayMusic(mMusicFileName);
        }

        /// <summary>
        /// Frees the sprite batch made in OnEnter; textures and fonts were loaded through the
        /// content manager and are not disposed here.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            mSpriteBatch.Dispose();
        }

        public override void Update(float dt)
        {
            TInputManager aInputManager = BaseGame.InputManager;

            // Snapshot of the pause flag, compared after input to tell whether the menu must be
            // shown or hidden this frame.
            bool aIsGamePaused = mIsGamePaused;
            if (aInputManager.HasKeyPressed(Keys.Escape))
            {
                mIsGamePaused = !mIsGamePaused ;
            }

            // Every Start press on any of the four pads toggles pause, and so does Escape, so two
            // presses in the same frame leave the state as it was.
            for (int i = 0; i < 4; ++i)
            {
                if (aInputManager.HasButtonPressed((PlayerIndex)i, Buttons.Start))
                {
                    mIsGamePaused = !mIsGamePaused;
                }
            }

            // The layout is swapped only on a change, so the menu's focus is not reset each frame.
            if (aIsGamePaused != mIsGamePaused)
            {
                if (!mIsGamePaused)
                {
                    mGuiManager.GUILayout = null;
                }
                else
                {
                    mGuiManager.GUILayout = mPauseLayout;
                }
            }

            // While paused, the countdown, controllers, world, messages and particles all stand
            // still; only the menu runs, and not even that once the game is exiting.
            if (mIsGamePaused )
            {
                if (!mIsGameExiting)
                {
                    mGuiManager.Update(dt);
                    ProcessGuiSound();
                }
                return;
            }

            // A non-negative timer means a countdown is running, either the opening one or the one
            // after the match ends; play input and the world wait until it drops below zero.
            if (mCurrentCountDownTime >= 0)
            {
                CountDown(dt);
            }
            else
            {
                if (!mIsGameEnded)
                {
                    // process Player's Input and Update.
                    for (int i = 0; i < mPlayerControllers.Count; ++i)
                    {
                        mPlayerControllers[i].Update(dt);
                    }
                    // process AI's Input and Update.
                    for (int i = 0; i < mAIControllers.Count; ++i)
                    {
                        mAIControllers[i].Update(dt);
                    }
                    // Reduce Time, check for out of time.
                    if (!mIsTimeUnlimited)
                    {
                        // Seconds become whole milliseconds with the fraction dropped, e.g. dt
                        // 0.0167 gives 16 ms.
                        TimeSpan aTimeStep = new TimeSpan(0, 0, 0, 0, (int)(dt * 1000));
                        mTimeRemain -= aTimeStep;
                        if (mTimeRemain.TotalSeconds <= 0)
                        {
                            // Running out of time marks both teams as losing.
                            mIsGameEnded = true;
                            mWorld.IsTeamLose[0] = true;
                            mWorld.IsTeamLose[1] = true;
                        }
                    }

                    // update world
                    mWorld.Update(dt);

                    // The OR keeps the flag set once ended. Because StartCountDown sits inside the
                    // not-ended branch, the end countdown starts once, and when it runs out this
                    // branch stays skipped.
                    mIsGameEnded |= mWorld.IsTeamLose[0] || mWorld.IsTeamLose[1];
                    if (mIsGameEnded)
                    {
                        StartCountDown(2f);
                        BaseGame.StopMusic();
                    }
                }
            }

            // Update Particle and message
            mMessenger.Update(dt);
            // Messages and particles keep moving during countdowns and after the match ends; only
            // pause freezes them.
            mGemParticleSystem.Update(dt);
        }

        public override void Draw(float dt)
        {
            base.Draw(dt);
        }

        /// <summary>
        /// Order inside the batch is background, grids, then messages, so each layer paints over
        /// the one before; particles come after End because their system draws with its own view
        /// and projection.
        /// </summary>
        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);

            mSpriteBatch.Begin();

            mSpriteBatch.Draw(mBackgroundTexture, new Rectangle (0, 0, mViewport.Width, mViewport.Height ), Color.White);

            // Draw Player's Grid
            DrawAllPlayers();

            // Draw Messenger
            mMessenger.Draw();

            mSpriteBatch.End();

            // Draw Particles
            mGemParticleSystem.Draw(ref mView2D, ref mProjection2D);
        }


        #endregion Public Function

        #region Protected Function
        /// <summary>
        /// Four players, indices One to Four, two per team, all AI-driven; team 1 gets Normal and
        /// Hard levels while team 0 keeps the controller's default level. Being virtual, a derived
        /// state can supply a different line-up.
        /// </summary>
        protected virtual void SetupPlayers()
        {
            TPlayer aPlayer;

            aPlayer = new TPlayer((int)PlayerIndex.One);
            aPlayer.SetSeed(mRandom.Next());
            mWorld.AddPlayer(aPlayer, 0);
            mAIControllers.Add(new TAIController(aPlayer));

            aPlayer = new TPlayer((int)PlayerIndex.Two);
            aPlayer.SetSeed(mRandom.Next());
            mWorld.AddPlayer(aPlayer, 0);
            mAIControllers.Add(new TAIController(aPlayer));

            aPlayer = new TPlayer((int)PlayerIndex.Three);
            aPlayer.SetSeed(mRandom.Next());
            mWorld.AddPlayer(aPlayer, 1);
            TAIController aAIController;
            mAIControllers.Add(aAIController = new TAIController(aPlayer));
            aAIController.Level = TAIController.TLevel.Normal;

            aPlayer = new TPlayer((int)PlayerIndex.Four);
            aPlayer.SetSeed(mRandom.Next());
            mWorld.AddPlayer(aPlayer, 1);
            mAIControllers.Add(aAIController = new TAIController(aPlayer));
            aAIController.Level = TAIController.TLevel.Hard;
        }

        /// <summary>
        /// The last shown digit starts equal to the whole part, so that number is never announced.
        /// With 4f: at 3.8 the whole part 3 differs from 4 and "3" shows, then 2 and 1, and "Start"
        /// shows when the timer passes below 1. Casting to int truncates toward zero, so from 0.99
        /// down to -0.99 the digit stays 0; play resumes once Update sees the timer below zero,
        /// about a second after "Start".
        /// </summary>
        protected void StartCountDown(float countTime)
        {
            mCurrentCountDownTime = countTime;
            mCurrentCountTime = (int)countTime;
            mLastCountTime = mCurrentCountTime;
        }

        /// <summary>
        /// On each change of the whole second, every player on every team gets a message at the
        /// middle-top of its grid, which is skipped once the match has ended. The Start image is
        /// shifted left by half its width to center it; digits are placed at the point unshifted
        /// and cast straight to TRect.TRectType, so the enum values 1 to 3 must be the digit
        /// images.
        /// </summary>
        private void CountDown(float dt)
        {
            mCurrentCountDownTime -= dt;
            mCurrentCountTime = (int)mCurrentCountDownTime;
            if (!mIsGameEnded && mLastCountTime != mCurrentCountTime)
            {
                mLastCountTime = mCurrentCountTime;
                for (int team = 0; team < TWorld.sMaxTeam; ++team)
                {
                    var aPlayers = mWorld.GetPlayers(team);
                    for (int i = 0; i < aPlayers.Count; ++i)
                    {                       
                        Point aPoint = aPlayers[i].Grid.MiddleTop;
                        if (mLastCountTime == 0)
                        {
                            mMessenger.AddMessage(new Vector2(aPoint.X - TRect.sRects[(int)TRect.TRectType.Start].Width / 2, aPoint.Y), TRect.TRectType.Start);
                        }
                        else
                        {
                            mMessenger.AddMessage(new Vector2(aPoint.X, aPoint.Y), (TRect.TRectType)mLastCountTime);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws a controls panel with mSpriteBatch, so it must run between Begin and End. The
        /// backdrop is 2*550+10 = 1110 wide and 5*30+30 = 180 tall, its top 105 px above the
        /// center, which sits at three quarters of the height plus 30. Icons sit in two columns, at
        /// center-550 and at center, with rows 35 px apart; each label starts one icon width to the
        /// right of its icon.
        /// </summary>
        protected void DrawInstruction()
        {
            Point aCenter = new Point(mViewport.Width / 2, (mViewport.Height * 3) / 4 + 30);
            Point aExtend = new Point(550, 30);
            int aPadding = 5;

            Rectangle aRectClockwise = TRect.sRects[(int)TRect.TRectType.AButton];
            Rectangle aRectChangeTarget = TRect.sRects[(int)TRect.TRectType.RB];

            mSpriteBatch.Draw(mInterfaceTexture,
                new Rectangle(aCenter.X - aExtend.X - aPadding,
                    aCenter.Y - aExtend.Y * 3 - aPadding * 3,
                    (aExtend.X * 2) + (aPadding * 2),
                    (aExtend.Y * 5) + (aPadding * 6)),
                      TRect.sRects[(int)TRect.TRectType.Black],
                      new Color(Color.Black, 0.8f));

            TDrawHelper.DrawStringCenter(mSpriteBatch, mFont, "Controls", new Vector2(aCenter.X, aCenter.Y - aRectClockwise.Height * 2 - aPadding));

            Vector2 aLeftPoint = new Vector2(aCenter.X, aCenter.Y - aRectClockwise.Height - aPadding);
            mSpriteBatch.Draw(mInterfaceTexture, new Vector2(aLeftPoint.X - aExtend.X, aLeftPoint.Y - aPadding), TRect.sRects[(int)TRect.TRectType.AButton], Color.White);
            mSpriteBatch.DrawString(mFont, "Rotate Clockwise", new Vector2(aLeftPoint.X - aExtend.X + aRectClockwise.Width, aLeftPoint.Y), Color.White);

            mSpriteBatch.Draw(mInterfaceTexture, new Vector2(aLeftPoint.X, aLeftPoint.Y - aPadding), TRect.sRects[(int)TRect.TRectType.BButton], Color.White);
            mSpriteBatch.DrawString(mFont, "Rotate Anti-Clockwise", new Vector2(aLeftPoint.X + aRectClockwise.Width, aLeftPoint.Y), Color.White);

            aLeftPoint.Y += aExtend.Y + aPadding;
            mSpriteBatch.Draw(mInterfaceTexture, new Vector2(aLeftPoint.X - aExtend.X, aLeftPoint.Y - aPadding), TRect.sRects[(int)TRect.TRectType.XButton], Color.White);
            mSpriteBatch.DrawString(mFont, "Add Target's Platform Level", new Vector2(aLeftPoint.X - aExtend.X + aRectClockwise.Width, aLeftPoint.Y), Color.White);

            mSpriteBatch.Draw(mInterfaceTexture, new Vector2(aLeftPoint.X, aLeftPoint.Y - aPadding), TRect.sRects[(int)TRect.TRectType.YButton], Color.White);
            mSpriteBatch.DrawString(mFont, "Reduce Self Platform Level", new Vector2(aLeftPoint.X + aRectClockwise.Width, aLeftPoint.Y), Color.White);

            aLeftPoint.Y += aExtend.Y + aPadding;
            mSpriteBatch.Draw(mInterfaceTexture, new Vector2(aLeftPoint.X - aExtend.X, aLeftPoint.Y - aPadding), TRect.sRects[(int)TRect.TRectType.RB], Color.White);
            mSpriteBatch.DrawString(mFont, "Change Target", new Vector2(aLeftPoint.X - aExtend.X + aRectChangeTarget.Width, aLeftPoint.Y), Color.White);            
            mSpriteBatch.Draw(mInterfaceTexture, new Vector2(aLeftPoint.X, aLeftPoint.Y - aPadding), TRect.sRects[(int)TRect.TRectType.LB], Color.White);
            mSpriteBatch.DrawString(mFont, "Change Target", new Vector2(aLeftPoint.X + aRectChangeTarget.Width, aLeftPoint.Y), Color.White);

        }

        /// <summary>
        /// Registers the skin and the image bounds of the named buttons, then builds the pause
        /// layout: three 440x40 buttons stacked 50 px apart in one group over a translucent black
        /// backdrop. The first button's top is 90 px above the screen center. The backdrop reaches
        /// one padding plus one arrow width past each side of the buttons, leaving room for the
        /// selector arrows, and is 3*40+4*10 = 160 tall.
        /// </summary>
        private void SetupGUI()
        {
            mGuiManager.LoadFont("Arial");
            mGuiManager.AddSkin("Texture/inGame_HD");
            mGuiManager.AddButtonBound("Yes", new Rectangle[] { TRect.sRects[(int)TRect.TRectType.Yes] });
            mGuiManager.AddButtonBound("No", new Rectangle[] { TRect.sRects[(int)TRect.TRectType.No] });
            mGuiManager.AddButtonBound("Black", new Rectangle[] { TRect.sRects[(int)TRect.TRectType.Black] });

            Point aCenter = new Point(mViewport.Width / 2, mViewport.Height / 2);
            mPauseLayout = new TGUILayout(mGuiManager);
            int aPadding = 10;
            Point aExtend = new Point(440, 40);
            Rectangle aSelectorRect = TRect.sRects[(int) TRect.TRectType.LeftArrow];
            Point aLeftTop = new Point(aCenter.X - aExtend.X / 2, aCenter.Y - aExtend.Y * 2 - aPadding);
            mPauseLayout.AddBackgroundImage(new TBackgroundImage(mGuiManager.GetButtonBounds("Black")[0], new Rectangle(aLeftTop.X - aPadding - aSelectorRect.Width, aLeftTop.Y - aPadding, aExtend.X + aPadding * 2 + aSelectorRect.Width * 2, aExtend.Y * 3 + aPadding * 4), new Color(Color.Black, 0.8f)));

            TButtonGroup aButtonGroup = new TButtonGroup();

            // back to game button            
            TButton aButton = new TButton(mGuiManager, "Black", new Rectangle(aLeftTop.X, aLeftTop.Y, aExtend.X, aExtend.Y), 1, "Resume Game");
            aButtonGroup.AddButton(aButton);
            aButton.PressEvent += ResumeGame;

            // Music toggle button
            aLeftTop.Y += (aExtend.Y + aPadding);
            aButton = new TButton(mGuiManager, "Black", new Rectangle(aLeftTop.X, aLeftTop.Y, aExtend.X, aExtend.Y), 1, "Disable Music");
            aButtonGroup.AddButton(aButton);
            aButton.PressEvent += TogglePlayMusic;
            mToggleMusicButton = aButton;

            // The label shows the action the button will take, so it starts as "Enable Music" when
            // music is already off.
            if (!BaseGame.IsMusicEnabled)
            {
                mToggleMusicButton.ButtonText = "Enable Music";
            }

            aLeftTop.Y += (aExtend.Y + aPadding);
            // Back to title
            aButton = new TButton(mGuiManager, "Black", new Rectangle(aLeftTop.X, aLeftTop.Y, aExtend.X, aExtend.Y), 1, "Back To Title");
            aButtonGroup.AddButton(aButton);
            aButton.PressEvent += ReturnToTitle;

            mPauseLayout.AddButtonGroup(aButtonGroup);
        }
        
        /// <summary>
        /// Plays a sound only when a layout with a focused button is showing: one for moving focus,
        /// one for cancel, and for confirm one cue or another depending on whether the focused
        /// button is enabled.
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

            if (mGuiManager.mHasConfirmAction)
            {
                if (mGuiManager.GUILayout != null &&
                    mGuiManager.GUILayout.CurrentFocusButton != null)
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
        }

        /// <summary>
        /// Flips the game-wide music setting, restarts this match's track when it turns on, and
        /// relabels the button with the opposite action.
        /// </summary>
        protected void TogglePlayMusic(TButton button, PlayerIndex playerIndex)
        {
            TBaseGame aBaseGame = BaseGame;

            aBaseGame.IsMusicEnabled = !aBaseGame.IsMusicEnabled;
            if (aBaseGame.IsMusicEnabled)
            {
                BaseGame.PlayMusic(mMusicFileName);
            }

            if (aBaseGame.IsMusicEnabled)
            {
                button.ButtonText = "Disable Music";
            }
            else
            {
                button.ButtonText = "Enable Music";
            }
        }

        /// <summary>
        /// Called from the menu update inside Update's paused branch, after the pause change check,
        /// so the layout has to be cleared here rather than by that check.
        /// </summary>
        private void ResumeGame(TButton button, PlayerIndex playerIndex)
        {
            mIsGamePaused = false;
            mGuiManager.GUILayout = null;
        }

        /// <summary>
        /// Hands control to a new title state through the state manager.
        /// </summary>
        private void ReturnToTitle(TButton button, PlayerIndex playerIndex)
        {
            mGameStateManager.SetActiveGameState(new TTitleState());
        }

        #region Particle
        private void SetupParticleSystem()
        {
            TBaseGame aBaseGame = BaseGame;
            Viewport aViewport = aBaseGame.Viewport;
            int aWidth = aViewport.Width;
            int aHeight = aBaseGame.Viewport.Height;
            // The camera sits at z=1 looking at the origin, and the final projection is the
            // orthographic one spanning x 0 to width and y -height to 0; a screen pixel (x, y)
            // therefore lies at (x, -y) in particle space.
            mView2D = Matrix.CreateLookAt(new Vector3(0, 0, 1), Vector3.Zero, Vector3.Up);
            mProjection2D = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aWidth / aHeight, 0.01f, 100.0f);
            // setup in world coordinate
            mProjection2D = Matrix.CreateOrthographicOffCenter(0, aWidth, -aHeight, 0, 1, 50f);

            // Pool of 3000 particles; Add with SourceAlpha and One brightens where stars overlap.
            mGemParticleSystem = new TPointParticleSystem(aBaseGame.GraphicsDevice, aBaseGame.ContentManager, 3000);
            mGemParticleSystem.DiffuseTexture = aBaseGame.ContentManager.Load<Texture2D>("Texture//Particle//Star2");
            mGemParticleSystem.AlphaBlendFunction = BlendFunction.Add;
            mGemParticleSystem.SrcBlend = Blend.SourceAlpha;
            mGemParticleSystem.DestBlend = Blend.One;

            // Setup Red Row emitter
            TParticleEmitter aEmitter = new TParticleEmitter(Vector3.Zero);
            aEmitter.StartColor = Color.Red;
            aEmitter.EndColor = Color.White;
            aEmitter.Acceleration = Vector3.Down * 5f;
            aEmitter.Life1 = 0.3f;
            aEmitter.Life2 = 1.3f;
            aEmitter.Size1 = 40.5f;
            aEmitter.Size2 = 55.8f;
            aEmitter.EmitCount = 2;
            aEmitter.EmitMode = TEmitMode.RingSpreadMode;
            aEmitter.Radius1 = 0.05f;
            aEmitter.Radius2 = 0.2f;
            aEmitter.AngularSpeed1 = 0.5f;
            aEmitter.AngularSpeed2 = 3.0f;
            aEmitter.IsFadeOut = true;
            aEmitter.FadeOutFactor = 0.3f;
            aEmitter.IsEnabled = false;
            aEmitter.HasRotation = true;
            mParticleEmitters.Add(aEmitter);
            mGemParticleSystem.AddEmitter(aEmitter);

            aEmitter = new TParticleEmitter(aEmitter);
            aEmitter.StartColor = Color.Yellow;
            aEmitter.EndColor = Color.White;
            mParticleEmitters.Add(aEmitter);
            mGemParticleSystem.AddEmitter(aEmitter);

            aEmitter = new TParticleEmitter(aEmitter);
            aEmitter.StartColor = Color.Blue;
            aEmitter.EndColor = Color.White;
            mParticleEmitters.Add(aEmitter);
            mGemParticleSystem.AddEmitter(aEmitter);

            aEmitter = new TParticleEmitter(aEmitter);
            aEmitter.StartColor = Color.Green;
            aEmitter.EndColor = Color.White;
            mParticleEmitters.Add(aEmitter);
            mGemParticleSystem.AddEmitter(aEmitter);

            aEmitter = new TParticleEmitter(aEmitter);
            aEmitter.StartColor = Color.Violet;
            aEmitter.EndColor = Color.White;
            mParticleEmitters.Add(aEmitter);
            mGemParticleSystem.AddEmitter(aEmitter);

            // config mOverflowEmitter
            mOverflowEmitter = new TParticleEmitter(aEmitter);
            mGemParticleSystem.AddEmitter(mOverflowEmitter);
            mOverflowEmitter.EmitMode = TEmitMode.PointMode;
            mOverflowEmitter.Normal = Vector3.Up;
            mOverflowEmitter.Velocity1 = Vector3.Up * 145 + Vector3.Left * 50;
            mOverflowEmitter.Velocity2 = Vector3.Up * 145 + Vector3.Right * 50;
            mOverflowEmitter.Size1 = 0.5f;
            mOverflowEmitter.Size2 = 50f;
            mOverflowEmitter.Radius1 = 0.5f;
            mOverflowEmitter.Radius2 = 3f;
            mOverflowEmitter.AngularSpeed1 = 0.5f;
            mOverflowEmitter.AngularSpeed2 = 10;
            mOverflowEmitter.StartColor = Color.Indigo;
            mOverflowEmitter.EndColor = Color.Gold;
            mOverflowEmitter.EmitCount = 6;

            // Set emitter for player Grid
            var aPlayers = mWorld.Players;
            for (int i = 0; i < aPlayers.Length; ++i)
            {
                for (int j = 0; j < aPlayers[i].Count; ++j)
                {
                    TPlayer aPlayer = aPlayers[i][j];
                    aPlayer.Grid.ParticleEmitters = mParticleEmitters;
                    aPlayer.Grid.OverflowEmitter = mOverflowEmitter;
                    aPlayer.Messenger = mMessenger;
                }
            }

            // Setup World particle
            TParticleEmitter[] aWorldParticleEmitter = new TParticleEmitter[(int)TWorld.TEmitterType.TypeCount];
            TParticleEmitter aWorldEmitter = new TParticleEmitter(aEmitter);
            aWorldParticleEmitter[(int)TWorld.TEmitterType.LvUp] = aWorldEmitter;
            mGemParticleSystem.AddEmitter(aWorldEmitter);
            aWorldEmitter.EmitMode = TEmitMode.RingSpreadMode;
            aWorldEmitter.Radius1 = 0.1f;
            aWorldEmitter.Radius2 = 100.1f;
            aWorldEmitter.Size1 = 20.5f;
            aWorldEmitter.Size2 = 50.5f;
            aWorldEmitter.AngularSpeed1 = 10f;
            aWorldEmitter.AngularSpeed2 = 5.0f;
            aWorldEmitter.EmitCount = 10;
            aWorldEmitter.StartColor = Color.Tomato;
            aWorldEmitter.EndColor = Color.Orange;

            aWorldEmitter = new TParticleEmitter(aWorldEmitter);
            aWorldParticleEmitter[(int)TWorld.TEmitterType.CastMagic] = aWorldEmitter;
            mGemParticleSystem.AddEmitter(aWorldEmitter);
            aWorldEmitter.EmitMode = TEmitMode.RingSpreadMode;
            aWorldEmitter.Radius1 = 0.1f;
            aWorldEmitter.Radius2 = 100.1f;
            aWorldEmitter.Size1 = 20.5f;
            aWorldEmitter.Size2 = 50.5f;
            aWorldEmitter.AngularSpeed1 = 10f;
            aWorldEmitter.AngularSpeed2 = 5.0f;
            aWorldEmitter.EmitCount = 2;
            aWorldEmitter.StartColor = Color.DarkGreen;
            aWorldEmitter.EndColor = Color.Turquoise;

            aWorldEmitter = new TParticleEmitter(mOverflowEmitter);
            aWorldParticleEmitter[(int)TWorld.TEmitterType.Seal] = aWorldEmitter;
            mGemParticleSystem.AddEmitter(aWorldEmitter);
            aWorldEmitter.EmitCount = 6;
            aWorldEmitter.StartColor = Color.Blue;
            aWorldEmitter.EndColor = Color.DarkBlue;
            
            aWorldEmitter = new TParticleEmitter(mOverflowEmitter);
            aWorldParticleEmitter[(int)TWorld.TEmitterType.DeSeal] = aWorldEmitter;
            mGemParticleSystem.AddEmitter(aWorldEmitter);
            aWorldEmitter.EmitCount = 6;
            aWorldEmitter.Velocity1 = -mOverflowEmitter.Velocity1;
            aWorldEmitter.Velocity2 = -mOverflowEmitter.Velocity2;
            aWorldEmitter.StartColor = Color.Blue;
            aWorldEmitter.EndColor = Color.DarkBlue;
            
            mWorld.ParticleEmitters = aWorldParticleEmitter;
        }
        #endregion Particle

        #region Interface
        /// <summary>
        /// Loads the interface texture and one of five backgrounds, since Next(1, 6) yields 1 to 5,
        /// and builds the grid renderer on mSpriteBatch.
        /// </summary>
        private void SetupInterfaceLowRes()
        {
            TBaseGame aBaseGame = BaseGame;
        
            mInterfaceTexture = aBaseGame.Content.Load<Texture2D>("Texture//inGame_HD");

            StringBuilder aText = new StringBuilder();
            aText.Append("Background//Bkgd_");
            aText.Append(mRandom.Next(1, 6));
            mBackgroundTexture = aBaseGame.ContentManager.Load<Texture2D>(aText.ToString());

            mGridRenderer = new TGridRenderer(mSpriteBatch, aBaseGame.ContentManager, mInterfaceTexture);            

            // Setup Player 
            Point aTeamMiddle = new Point(mViewport.Width / 2, (mViewport.Height / 2) - (mViewport.Height / 4));
            int aPadding = 30;
            Rectangle aGridBackgroundBound = mGridRenderer.GridBackgroundBound;

            int aY = aTeamMiddle.Y + aGridBackgroundBound.Height;

            List<TPlayer> aPlayers = mWorld.GetPlayers(0);
            int aX = (aTeamMiddle.X - aGridBackgroundBound.Width * aPlayers.Count - aPadding) / 2;       
            aPlayers[0].Grid.LeftBottom = new Point(aX, aY);             
            if (aPlayers.Count == 2)
            {
                aPlayers[1].Grid.LeftBottom = new Point(aX + aGridBackgroundBound.Width + aPadding, aY);
            }

            aPlayers = mWorld.GetPlayers(1);
            if (aPlayers.Count > 0)
            {
                aX = (aTeamMiddle.X - aGridBackgroundBound.Width * aPlayers.Count - aPadding) / 2;
                aPlayers[0].Grid.LeftBottom = new Point(aTeamMiddle.X + aX, aY);
                if (aPlayers.Count == 2)
                {
                    aPlayers[1].Grid.LeftBottom = new Point(aTeamMiddle.X + aX + aGridBackgroundBound.Width + aPadding, aY);
                }
            }


        }

        /// <summary>
        /// Draws each grid through the renderer that holds mSpriteBatch, so it must run between
        /// Begin and End.
        /// </summary>
        private void DrawAllPlayers()
        {
            List<TPlayer>[] aPlayers = mWorld.Players;
            for (int t = 0; t < aPlayers.Length; ++t)
            {
                for (int i = 0; i < aPlayers[t].Count; ++i)
                {
                    TPlayer aPlayer = aPlayers[t][i];
                    mGridRenderer.Draw(aPlayer);
                }
            }

        }
        #endregion Interface
        #endregion Protected Function

        #region Protected Member
        protected TWorld mWorld;
        protected TGridRenderer mGridRenderer;
        /// <summary>
        /// Updated before the AI controllers each frame; SetupPlayers here adds none.
        /// </summary>
        protected List<TPlayerController> mPlayerControllers = new List<TPlayerController>();
        protected List<TAIController> mAIControllers = new List<TAIController>();
        protected PlayerIndex[] mPlayerIndices;
        #region Particle
        private TPointParticleSystem mGemParticleSystem;
        /// <summary>
        /// Gem emitters in color order, shared by reference with every grid.
        /// </summary>
        private List<TParticleEmitter> mParticleEmitters = new List<TParticleEmitter>();
        /// <summary>
        /// Shared by every grid, and copied for the Seal and DeSeal world emitters.
        /// </summary>
        private TParticleEmitter mOverflowEmitter;
        private Matrix mView2D;
        private Matrix mProjection2D;
        #endregion Particle
        #region Interface
        protected SpriteBatch mSpriteBatch;
        protected TMessenger mMessenger;
        protected Texture2D mInterfaceTexture;
        protected Texture2D mBackgroundTexture;
        protected Viewport mViewport;
        protected string mMusicFileName;
        #endregion Interface
        #region SpriteFont
        private SpriteFont mFont;
        #endregion SpriteFont
        #region Time
        /// <summary>
        /// Counts down only while mIsTimeUnlimited is false; reaching zero ends the match for both
        /// teams.
        /// </summary>
        protected TimeSpan mTimeRemain;
        protected bool mIsTimeUnlimited;
        #endregion Time
        protected Random mRandom;
        protected bool mIsGameEnded;
        /// <summary>
        /// Seconds left in the current countdown; below zero means no countdown is running.
        /// </summary>
        protected float mCurrentCountDownTime;
        /// <summary>
        /// Whole part of the countdown, with the last value announced kept in mLastCountTime to
        /// detect each new second.
        /// </summary>
        private int mCurrentCountTime;
        private int mLastCountTime;

        #region GUI 
        /// <summary>
        /// Shown while paused and removed on resume.
        /// </summary>
        protected TGUILayout mPauseLayout;
        protected TButton mToggleMusicButton;
        #endregion
        #endregion Protected Member

        #region Private Member
        /// <summary>
        /// Pool from which OnEnter picks one track per match.
        /// </summary>
        private static string[] sMusicFile = { "Audio//Bgm_2", "Audio//Bgm_3", "Audio//Bgm_4" };
        #endregion Private Member
    }
}
