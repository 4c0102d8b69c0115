/*
 * A versus battle state built on TBattleState. The constructors store the role list, the computer
 * level and an optional time limit. OnEnter lays out the clock and level graphics from sprite
 * rectangles and builds the end-of-game menu, and SetupPlayers turns the role array into players
 * on two teams. Each Update shows and drives the end menu once a team has lost, and in timed games
 * it speeds up every grid during the last three minutes. The menu buttons replace this state with
 * a fresh battle using the same settings, or with the setup screen.
 */
using System;
using System.Collections.Generic;
using Burst.Game;
using Burst.GUI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ObneBex.Game
{
    public class TFreeBattleState : TBattleState
    {
        public delegate void SetupFunction();

        bool mLastIsGameEnded;

        /// <summary>
        /// Five clock positions filled in OnEnter: 0 is the Time label, 1 the right-aligned
        /// minutes, 2 the colon, 3 the first seconds slot, and 4 the slot used for the second digit
        /// when seconds are padded or for a dash.
        /// </summary>
        Vector2 [] mTimeLeftTop;
        /// <summary>
        /// Two positions: the Level label, and one digit centred horizontally under it and ending
        /// at the layout centre line.
        /// </summary>
        Vector2 [] mLevelLeftTop;
        Vector2 mDisplayEndStringLeftTop;

        /// <summary>
        /// Fraction of half the viewport height that OnEnter uses as fontHeight.
        /// </summary>
        float mWordRatio = 0.5f;
        /// <summary>
        /// Fall speed at exactly three minutes remaining; Update ramps it up to ten times this
        /// value as the clock reaches zero.
        /// </summary>
        float mBaseFallVelocity = 40;

        /// <summary>
        /// Built once in SetupGUI and installed into mGuiManager when a team loses.
        /// </summary>
        TGUILayout mGameEndLayout;
        /// <summary>
        /// Kept so that Play Again restarts with the full original limit rather than the time left.
        /// </summary>
        TimeSpan mMaxTime;
        TAIController.TLevel mComLevel;
        /// <summary>
        /// Slot order decides the team: indices 0 and 1 join team 0, and every later index joins
        /// team 1.
        /// </summary>
        TPlayer.TRole[] mRoles;
        double[] mPlayerStartScores = new double[2];

        /// <summary>
        /// Untimed game; mTimeRemain is left at whatever the base state gives it.
        /// </summary>
        public TFreeBattleState(TPlayer.TRole [] roles, TAIController.TLevel comLevel)
            : base()
        {
            mIsTimeUnlimited = true;
            mComLevel = comLevel;
            mRoles = roles;

        }

        /// <summary>
        /// Timed game. A limit whose TotalMinutes is zero or less makes the game untimed, although
        /// mTimeRemain and mMaxTime still take the value. A 30-second limit has TotalMinutes 0.5,
        /// so it stays timed.
        /// </summary>
        public TFreeBattleState(TPlayer.TRole[] roles, TAIController.TLevel comLevel, TimeSpan maxTime)
            : base()
        {
            mComLevel = comLevel;
            mRoles = roles;
            mTimeRemain = maxTime;
            mMaxTime = maxTime;
            if (maxTime.TotalMinutes <= 0) mIsTimeUnlimited = true;
        }

        /// <summary>
        /// Runs base.OnEnter first, then derives every on-screen position from the viewport and
        /// sprite sizes, and builds the menu last.
        /// </summary>
        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            Viewport vp = BaseGame.Viewport;
            int width = vp.Width;
            float fontHeight = vp.Height * 0.5f * mWordRatio;

            // The anchor is horizontally centred and a quarter of the way down; the clock hangs
            // below it and the level block sits above it.
            Vector2 center = new Vector2((vp.Width * 0.5f), vp.Height * 0.25f);

            Rectangle digitRect = TRect.sRects[(int)TRect.TRectType.Zero];

            float colonOffset = TRect.sRects[(int)TRect.TRectType.Colon].Width / 2;
            float numberWidth = TRect.sRects[(int)TRect.TRectType.Zero].Width;
            Rectangle numberRect = TRect.sRects[(int)TRect.TRectType.Zero];
            Rectangle timeRect = TRect.sRects[(int)TRect.TRectType.Time];

            float timeWidth = TRect.sRects[(int)TRect.TRectType.Time].Width / 2;
            // The digit row starts one digit height below the label. Minutes end at the colon:
            // they start a digit width plus half the colon width left of centre, nudged 5 pixels
            // right. Seconds start at the centre, and the padded second digit sits one digit width
            // further right, less 3 pixels.
            mTimeLeftTop = new Vector2[5] { new Vector2(center.X - timeRect.Width/2, center.Y),
                                            new Vector2(center.X - colonOffset - numberWidth + 5f, center.Y + numberRect.Height),
                                            new Vector2(center.X - colonOffset, center.Y + numberRect.Height),
                                            new Vector2(center.X + 0f, center.Y + numberRect.Height),
                                            new Vector2(center.X + numberWidth - 3f, center.Y + numberRect.Height)};

            Rectangle levelRect = TRect.sRects[(int)TRect.TRectType.Level];
            // The level label sits a digit height plus its own height above the anchor, so the
            // digit occupies the band just above the anchor line.
            mLevelLeftTop = new Vector2[2] {new Vector2(center.X - levelRect.Width/2, center.Y - levelRect.Height - digitRect.Height),
                                            new Vector2(center.X - digitRect.Width / 2, center.Y - digitRect.Height)};

            // Placed 60 pixels right of centre and 200 pixels below fontHeight.
            mDisplayEndStringLeftTop = new Vector2(center.X + 60f, fontHeight + 200);

            SetupGUI();
        }

        public override void OnExit()
        {
            base.OnExit();

        }

        /// <summary>
        /// Base update runs first so this frame's loss flags and remaining time are current before
        /// the menu and fall speed react to them.
        /// </summary>
        public override void Update(float dt)
        {
            base.Update(dt);

            mLastIsGameEnded = mIsGameEnded;


            if (mWorld.IsTeamLose[0] || mWorld.IsTeamLose[1])
            {
                // The end layout is only assigned when no layout is active, so an existing layout
                // is not replaced.
                if (mGuiManager.GUILayout == null)
                {
                    mGuiManager.GUILayout = mGameEndLayout;
                }


                // Menu input and its sounds stop once the state has begun exiting, so a second
                // button press cannot start another transition.
                if (!mIsGameExiting)
                {
                    mGuiManager.Update(dt);
                    ProcessGuiSound();
                } 
            }

            // Ramp phase: only in timed games with under three minutes left. It recalculates and
            // applies the speed on every frame.
            if (mTimeRemain.TotalMinutes < 3 && !mIsTimeUnlimited)
            {
                // Fraction of the three minutes still left: 1 at 180 s, 0.5 at 90 s, 0 at 0 s.
                float remainValue = (float)mTimeRemain.TotalSeconds / 180;
                // Linear ramp from base to ten times base. With the base of 40: 180 s gives 40, 90
                // s gives 40 + 0.5 × 360 = 220, and 0 s gives 400.
                remainValue = mBaseFallVelocity + (1.0f - remainValue) * mBaseFallVelocity * 9.0f;

                for (int i = 0; i < TWorld.sMaxTeam; i++)
                {
                    List<TPlayer> teamPlayers = mWorld.GetPlayers(i);

                    for (int j = 0; j < teamPlayers.Count; j++)
                    {

                        teamPlayers[j].Grid.SetFallSpeed(remainValue);

                    }

                }

            }
        }


        public override void Draw(float dt)
        {
            base.Draw(dt);

        }

        /// <summary>
        /// The HUD is drawn in one sprite batch. The GUI manager draws outside it, and the focus
        /// arrows follow in their own batch so they land on top of the menu.
        /// </summary>
        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);

            mSpriteBatch.Begin();


            DrawTime();

            Rectangle vsRect = TRect.sRects[(int)TRect.TRectType.VS];

            // The VS banner is centred on the viewport using its own sprite size.
            mGridRenderer.DrawMessage(TRect.TRectType.VS, new Vector2((mViewport.Width - vsRect.Width)/2, (mViewport.Height - vsRect.Height)/2));

            if (mIsGamePaused)
            {   
                DrawInstruction();
            }

            mSpriteBatch.End();

            if (mIsGamePaused)
            {
                mGuiManager.Draw(dt);

                mSpriteBatch.Begin();
                DrawFocusButton();
                mSpriteBatch.End();
            }

            // The end menu waits until the end countdown has reached zero, or appears at once in
            // untimed games.
            if (mIsGameEnded)
            {
                if (mIsTimeUnlimited || mCurrentCountDownTime <= 0)
                {
                    mGuiManager.Draw(dt);

                    mSpriteBatch.Begin();
                    DrawFocusButton();

                    mSpriteBatch.End();
                }

            }



        }

        /// <summary>
        /// Minutes are right-aligned against the colon and seconds are padded to two digits. For
        /// 2:07 it draws 2, then a 0 at slot 3 and a 7 at slot 4. For 2:45 it draws 45 left-aligned
        /// from slot 3. Untimed games show a dash in the minute slot and in both seconds slots.
        /// </summary>
        private void DrawTime()
        {
            mGridRenderer.DrawMessage(TRect.TRectType.Time, mTimeLeftTop[0]);
            if (!mIsTimeUnlimited)
            {

                mGridRenderer.DrawNumberRightAlign(mTimeRemain.Minutes, mTimeLeftTop[1]);
                mGridRenderer.DrawMessage(TRect.TRectType.Colon, mTimeLeftTop[2]);
                if (mTimeRemain.Seconds < 10)
                {
                    mGridRenderer.DrawNumberLeftAlign(0, mTimeLeftTop[3]);
                    mGridRenderer.DrawNumberLeftAlign(mTimeRemain.Seconds, mTimeLeftTop[4]);
                }
                else mGridRenderer.DrawNumberLeftAlign(mTimeRemain.Seconds, mTimeLeftTop[3]);

            }
            else
            {
                mSpriteBatch.Draw(mInterfaceTexture, mTimeLeftTop[1], TRect.sRects[(int)TRect.TRectType.Hiphen], Color.White);
                mGridRenderer.DrawMessage(TRect.TRectType.Colon, mTimeLeftTop[2]);
                mSpriteBatch.Draw(mInterfaceTexture, mTimeLeftTop[3], TRect.sRects[(int)TRect.TRectType.Hiphen], Color.White);
                mSpriteBatch.Draw(mInterfaceTexture, mTimeLeftTop[4], TRect.sRects[(int)TRect.TRectType.Hiphen], Color.White);
            }

        }

        /// <summary>
        /// Returns true for A on any of the four gamepads. Z or Enter on the keyboard only count
        /// while the first gamepad is disconnected.
        /// </summary>
        private bool HasNextSignal()
        {
            TInputManager ip = BaseGame.InputManager;

            for (int i = 0; i < 4; i++ )
            {
                if (ip.HasButtonPressed((PlayerIndex)i, Buttons.A))
                {
                    return true;
                }
            }

            if (!ip.CurrentGamePadStates[0].IsConnected)
            {
                if (ip.HasKeyPressed(Keys.Z) || ip.HasKeyPressed(Keys.Enter))
                {
                    return true;
                }
            }
            return false; 
        }

        /// <summary>
        /// Creates one player per role that is not None. Each player gets its own seed from mRandom
        /// and a team from its slot index. Human roles get a TPlayerController whose index is the
        /// role's numeric value, and Com roles get an AI controller at mComLevel. For example,
        /// {Player1, None, Com, Com} gives one human on team 0 and two computer players on team 1.
        /// </summary>
        protected override void SetupPlayers()
        {
            TBaseGame baseGame = BaseGame;

            for (int i = 0; i < mRoles.Length; i++)
            {
                if (mRoles[i] == TPlayer.TRole.None) continue;

                TPlayer newPlayer = new TPlayer();
                newPlayer.SetSeed(mRandom.Next());
                newPlayer.Role = mRoles[i];

                // Slots 0 and 1 form team 0 and all later slots form team 1, so a skipped None
                // slot does not shift anyone to the other team.
                if (i < 2)
                {
                    mWorld.AddPlayer(newPlayer, 0);
                }
                else
                {
                    mWorld.AddPlayer(newPlayer, 1);
                }

                if (mRoles[i] != TPlayer.TRole.Com)
                {
                    
                    mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, (int)mRoles[i]));
                }
                else
                {
                    TAIController newAIController = new TAIController(newPlayer);
                    mAIControllers.Add(newAIController);
                    newAIController.Level = mComLevel;

                }


            }
        }

        /// <summary>
        /// Builds a two-button end menu centred on the screen, with a translucent black panel
        /// behind it.
        /// </summary>
        private void SetupGUI()
        {
            Point center = new Point(mViewport.Width / 2, mViewport.Height / 2);
            mGameEndLayout = new TGUILayout(mGuiManager);

            int offset = 10;

            Point buttonDim = new Point(200, 40);

            Rectangle focusButtonRect = TRect.sRects[(int)TRect.TRectType.RightArrow];
            Rectangle inputA = TRect.sRects[(int)TRect.TRectType.AButton];
            Rectangle inputB = TRect.sRects[(int)TRect.TRectType.BButton];
            Rectangle inputX = TRect.sRects[(int)TRect.TRectType.XButton];

            // The panel starts one offset above the first button, at center.Y - 90 with the
            // 40-pixel buttons and offset 10, and one arrow width plus one offset left of the
            // buttons.
            Point upperButtonLeftTop = new Point(center.X - buttonDim.X/2, center.Y - buttonDim.Y*2 - offset);
            // The panel is 200 + 20 + 2 × arrow width wide, so DrawFocusButton's arrows on both
            // sides fit inside. It is 80 + 30 = 110 tall, reaching center.Y + 20, just past the
            // second button's bottom at center.Y + 10.
            mGameEndLayout.AddBackgroundImage(new TBackgroundImage(mGuiManager.GetButtonBounds("Black")[0],
                new Rectangle(upperButtonLeftTop.X - offset - focusButtonRect.Width,
                              upperButtonLeftTop.Y,
                              buttonDim.X + offset*2 + focusButtonRect.Width*2,
                              buttonDim.Y*2 + offset*3),
              new Color(Color.Black, 0.8f)));

            TButtonGroup buttonGroup1 = new TButtonGroup();
            // First button spans center.Y - 80 to center.Y - 40.
            TButton button = new TButton(mGuiManager, "Black", new Rectangle(center.X - buttonDim.X / 2, center.Y - buttonDim.Y * 2, buttonDim.X, buttonDim.Y), 1, "Play Again");
            buttonGroup1.AddButton(button);
            button.PressEvent += new TButton.TButtonPressEvent(PlayAgain);

            // Second button starts at center.Y - 30, leaving a 10-pixel gap under the first.
            button = new TButton(mGuiManager, "Black", new Rectangle(center.X - buttonDim.X / 2, center.Y - buttonDim.Y + offset, buttonDim.X, buttonDim.Y), 1, "Return To Setup Page");
            buttonGroup1.AddButton(button);
            button.PressEvent += new TButton.TButtonPressEvent(ReturnToTitle);

            mGameEndLayout.AddButtonGroup(buttonGroup1);

        }

        /// <summary>
        /// Draws a right arrow just left of the focused button and a left arrow just right of it,
        /// both vertically centred on the button. It must run between SpriteBatch Begin and End.
        /// </summary>
        private void DrawFocusButton()
        {
            if (mGuiManager.GUILayout != null && mGuiManager.GUILayout.IsVisible)
            {
                TButton focusButton = mGuiManager.GUILayout.CurrentFocusButton;
                Rectangle focusButtonDestRect = focusButton.DestRect;
                Rectangle focusButtonRect = TRect.sRects[(int)TRect.TRectType.RightArrow];
                int focusButtonYPos = focusButtonDestRect.Y + (int)(focusButtonDestRect.Height * 0.5f) - (int)(focusButtonRect.Height * 0.5f);
                mSpriteBatch.Draw(mInterfaceTexture, new Vector2(focusButtonDestRect.X - focusButtonRect.Width, focusButtonYPos), focusButtonRect, Color.White);
                mSpriteBatch.Draw(mInterfaceTexture, new Vector2(focusButtonDestRect.X + focusButtonDestRect.Width, focusButtonYPos), TRect.sRects[(int)TRect.TRectType.LeftArrow], Color.White);
            
            }
        }

        /// <summary>
        /// Unpauses and removes the active layout, so Update and DrawInterface stop showing and
        /// feeding a menu.
        /// </summary>
        private void ResumeGame(TButton button)
        {
            mIsGamePaused = false;
            mGuiManager.GUILayout = null;
        }

        /// <summary>
        /// Starts a new battle with the same roles and computer level. A timed game restarts from
        /// the stored full limit, not from the time remaining.
        /// </summary>
        private void PlayAgain(TButton button, PlayerIndex playerIndex)
        {
            if (mIsTimeUnlimited)
            {
                mGameStateManager.SetActiveGameState(new TFreeBattleState(mRoles, mComLevel));
            }else
            {
                mGameStateManager.SetActiveGameState(new TFreeBattleState(mRoles, mComLevel, mMaxTime));
            }
            
        }

        /// <summary>
        /// Goes to the versus setup state and hands it the current roles.
        /// </summary>
        private void ReturnToTitle(TButton button,PlayerIndex playerIndex)
        {
            mGameStateManager.SetActiveGameState(new TVersusSetupState(mRoles));
        }

        /// <summary>
        /// Fixed line-up: one human with role Player2 on team 1, using controller index 1.
        /// </summary>
        private void SetupPlayer1()
        {
            TBaseGame baseGame = BaseGame;

            TPlayer newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Player2;
            mWorld.AddPlayer(newPlayer, 1);
            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 1));

        }

        /// <summary>
        /// Fixed line-up: one computer at mComLevel on team 1.
        /// </summary>
        private void SetupPlayer2()
        {
            TPlayer newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Com;
            mWorld.AddPlayer(newPlayer, 1);
            TAIController newAIController = new TAIController(newPlayer);
            mAIControllers.Add(newAIController);
            newAIController.Level = mComLevel;

        }

        /// <summary>
        /// Fixed line-up: human Player2 on team 0 with controller index 1, against a computer on
        /// team 1.
        /// </summary>
        private void SetupPlayer3()
        {
            TBaseGame baseGame = BaseGame;
            TPlayer newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Player2;

            mWorld.AddPlayer(newPlayer, 0);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 1));

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Com;
            mWorld.AddPlayer(newPlayer, 1);
            TAIController newAIController = new TAIController(newPlayer);
            mAIControllers.Add(newAIController);

            newAIController.Level = mComLevel;
        }

        /// <summary>
        /// Fixed line-up: human Player2 on team 1, a computer on team 0 and a second computer on
        /// team 1, both at mComLevel.
        /// </summary>
        private void SetupPlayer4()
        {
            TBaseGame baseGame = BaseGame;
            TPlayer newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Player2;

            mWorld.AddPlayer(newPlayer, 1);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 1));

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Com;
            mWorld.AddPlayer(newPlayer, 0);
            TAIController newAIController = new TAIController(newPlayer);
            mAIControllers.Add(newAIController);

            newAIController.Level = mComLevel;

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Com;

            mWorld.AddPlayer(newPlayer, 1);

            newAIController = new TAIController(newPlayer);
            mAIControllers.Add(newAIController);

            newAIController.Level = mComLevel;
        }

        /// <summary>
        /// Fixed line-up: human Player2 alone on team 0 against two computers on team 1.
        /// </summary>
        private void SetupPlayer1P2PCOMCOM()
        {
            TBaseGame baseGame = BaseGame;
            TPlayer newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Player2;

            mWorld.AddPlayer(newPlayer, 0);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 1));

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Com;
            mWorld.AddPlayer(newPlayer, 1);
            TAIController newAIController = new TAIController(newPlayer);
            mAIControllers.Add(newAIController);

            newAIController.Level = mComLevel;

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Com;

            mWorld.AddPlayer(newPlayer, 1);

            newAIController = new TAIController(newPlayer);
            mAIControllers.Add(newAIController);

            newAIController.Level = mComLevel;
        }

        /// <summary>
        /// Fixed line-up: human Player2 on team 0, with human Player3 (controller index 2) and a
        /// computer together on team 1.
        /// </summary>
        private void SetupPlayer5()
        {
            TBaseGame baseGame = BaseGame;

            TPlayer newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Player2;

            mWorld.AddPlayer(newPlayer, 0);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 1));

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());

            newPlayer.Role = TPlayer.TRole.Player3;

            mWorld.AddPlayer(newPlayer, 1);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 2));

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Com;

            mWorld.AddPlayer(newPlayer, 1);

            TAIController newAIController = new TAIController(newPlayer);
            mAIControllers.Add(newAIController);

            newAIController.Level = mComLevel;
        }

        /// <summary>
        /// Fixed line-up: human Player2 on team 0 against human Player3 on team 1, with no computer
        /// players.
        /// </summary>
        private void SetupPlayer6()
        {
            TBaseGame baseGame = BaseGame;

            TPlayer newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Player2;

            mWorld.AddPlayer(newPlayer, 0);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 1));

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());

            newPlayer.Role = TPlayer.TRole.Player3;

            mWorld.AddPlayer(newPlayer, 1);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 2));

        }

        /// <summary>
        /// Fixed line-up: human Player2 on team 0 against humans Player3 and Player4 on team 1,
        /// using controller indices 1, 2 and 3.
        /// </summary>
        private void SetupPlayer7()
        {
            TBaseGame baseGame = BaseGame;

            TPlayer newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());
            newPlayer.Role = TPlayer.TRole.Player2;

            mWorld.AddPlayer(newPlayer, 0);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 1));

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());

            newPlayer.Role = TPlayer.TRole.Player3;

            mWorld.AddPlayer(newPlayer, 1);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 2));

            newPlayer = new TPlayer();
            newPlayer.SetSeed(mRandom.Next());

            newPlayer.Role = TPlayer.TRole.Player4;
            mWorld.AddPlayer(newPlayer, 1);

            mPlayerControllers.Add(new TPlayerController(newPlayer, baseGame.InputManager, 3));

        }
    }
}
