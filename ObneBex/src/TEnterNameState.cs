/*
 * Runs the name-entry screen for a new high score: a framed panel grows to 80% of the viewport,
 * then an on-screen keyboard of letter, Caps Lock and Space buttons lets the player build a name
 * of at most 10 characters. OnEnter must run first, since it creates the sprite batch, loads the
 * textures and builds the keyboard layout. BlendBackground installs that layout once the panel
 * reaches full size. The button handlers and the cancel input edit the shared mCurrentName, and a
 * confirm input sets mHasConfirmed. From then on each Update calls FinishEnterName, which waits
 * for a storage device and then lets Confirm insert the name and score into the high-score table,
 * save it and switch to the result screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Burst.GUI;
using Burst.Game;
using Burst.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ObneBex.Game
{
    public class TEnterNameState : TGameState
    {
        SpriteBatch mSpriteBatch;
        Texture2D mBackgroundTexture;
        Texture2D mInterfaceTexture;
        SpriteFont mFont;
        Viewport mViewport;
        TState mState;
        Vector2 mCenter;
        /// <summary>
        /// Panel size drawn each frame; OnEnter sets it to zero and BlendBackground grows it toward
        /// mTargetSize.
        /// </summary>
        Vector2 mCurrentSize;
        Vector2 mTargetSize;
        /// <summary>
        /// The title sits at twice the Y margin (40 px) and the panel top at three times it (60
        /// px).
        /// </summary>
        Vector2 mMargin = new Vector2(20, 20);
        /// <summary>
        /// Name being typed; the append handlers keep it at 10 characters or fewer, and each cancel
        /// input removes its last character.
        /// </summary>
        StringBuilder mCurrentName;
        TGUILayout mEnterNameLayout;
        float mTotalTime;
        Vector3 mCurrentColor;
        Vector3 mTargetColor;
        Random mRandom;
        /// <summary>
        /// Starts true because the letter labels come from the uppercase TButtonType names;
        /// OnCapsLock flips it and recases every letter label.
        /// </summary>
        bool mIsCapsLock = true;
        /// <summary>
        /// The three rows hold mButtonPerRow minus 0, 1 and 3 buttons, that is 10, 9 and 7, which
        /// together cover all 26 TButtonType letters.
        /// </summary>
        int mButtonPerRow = 10;
        /// <summary>
        /// Text anchors set in OnEnter and read by DrawText, in the order of its four lines.
        /// </summary>
        Vector2[] mCenters;
        double mScore;

        /// <summary>
        /// Once set it stays set, so FinishEnterName is called again every frame, for example while
        /// no storage device is available.
        /// </summary>
        bool mHasConfirmed;
        /// <summary>
        /// Set after the table is written, so FinishEnterName does not call Confirm a second time.
        /// </summary>
        bool mHasSaved;

        public TEnterNameState(double score)
        {
            mScore = score;
        }

        /// <summary>
        /// Letters in QWERTY row order. SetupGUI casts its running button index to this type, so
        /// the enum order fixes both the key layout and each label, and the 26 values must stay in
        /// step with the three row lengths.
        /// </summary>
        public enum TButtonType
        {
            Q,
            W,
            E,
            R,
            T,
            Y,
            U,
            I,
            O,
            P,
            A,
            S,
            D,
            F,
            G,
            H,
            J,
            K,
            L,
            Z,
            X,
            C,
            V,
            B,
            N,
            M,

            TypeCount
        }

        /// <summary>
        /// BlendBackground is the default value (0), so the screen starts with the panel growing;
        /// EnterName enables confirm input and the keyboard layout.
        /// </summary>
        public enum TState
        {
            BlendBackground,
            EnterName,

            StateCount
        }

        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);
            TBaseGame game = BaseGame;
            mSpriteBatch = new SpriteBatch(game.GraphicsDevice);
            mFont = game.ContentManager.Load<SpriteFont>("Arial");

            mBackgroundTexture = game.ContentManager.Load<Texture2D>("Background/Bkgd_3");
            mInterfaceTexture = game.Content.Load<Texture2D>("Texture//inGame_HD");

            mViewport = game.Viewport;
            TAudioManager.Init("Content//Audio//",
                "AltarOfGems.xgs", "Wave Bank.xwb", "Sound Bank.xsb");
            // Viewport center; a 1280x720 viewport gives (640, 360) and a target panel of
            // 1024x576.
            mCenter = new Vector2(mViewport.Width / 2, mViewport.Height / 2);
            mCurrentSize = Vector2.Zero;
            mTargetSize = new Vector2(mViewport.Width * 0.8f, mViewport.Height * 0.8f);

            mRandom = new Random();

            mCurrentName = new StringBuilder();

            // Y anchors at 1/8, 1/8 plus 30 px, 1/4 and 3/4 of the viewport height; at 720 px
            // these are 90, 120, 180 and 540.
            mCenters = new Vector2[] {new Vector2(mCenter.X, mCenter.Y / 4), 
            new Vector2(mCenter.X, mCenter.Y / 4 + 30), new Vector2(mCenter.X, mCenter.Y / 2),
            new Vector2(mCenter.X, mCenter.Y + mCenter.Y/2) };

            // Builds the keyboard layout without installing it; BlendBackground assigns it to the
            // GUI manager once the panel is full size.
            SetupGUI();
            mIsGameStarted = true;
        }

        public override void OnExit()
        {
            base.OnExit();
            mSpriteBatch.Dispose();
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // Confirm counts only once the keyboard is up, so the Z that skips the growth does
            // not also save an empty name.
            bool isEnteringName = mState == TState.EnterName;
            if (mState == TState.BlendBackground)
            {
                BlendBackground(dt);
            }

            mTotalTime += dt;

            // Cancel is checked in either state, so a delete input during the growth still trims
            // the name.
            if (HasCancelSignal() && mCurrentName.Length > 0)
            {
                mCurrentName.Remove(mCurrentName.Length - 1, 1);
            }

            if (!mIsGameExiting && isEnteringName && HasConfirmSignal())
            {
                mHasConfirmed = true;
            }

            // Runs on every frame after confirmation rather than once, so a pending storage prompt
            // or a score that beats no entry leads to another call next frame.
            if (!mIsGameExiting && mHasConfirmed)
            {
                FinishEnterName();
            }
        }

        public override void Draw(float dt)
        {
            base.Draw(dt);
        }

        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);
            Rectangle destRect = new Rectangle(0, 0, mViewport.Width, mViewport.Height);

            // Background, panel, title, focus markers and text share one batch; the GUI buttons
            // are drawn by the GUI manager after the batch ends.
            mSpriteBatch.Begin();
            mSpriteBatch.Draw(mBackgroundTexture, destRect, Color.White);
            DrawMenuBackgroundFrame();
            TDrawHelper.DrawStringCenter(mSpriteBatch, mFont, "Congratulations!", 
                new Vector2(mViewport.Width / 2, mMargin.Y * 2));
            DrawFocusButton();
            DrawText();
            mSpriteBatch.End();
            mGuiManager.Draw(dt);
        }

        void DrawMenuBackgroundFrame()
        {
            // Unlike the mCenter field, this center comes from integer division of the viewport
            // size.
            Point center = new Point(mViewport.Width / 2, mViewport.Height / 2);
            // The panel is centered horizontally with its top at 60 px, and its size follows
            // mCurrentSize, so it grows during BlendBackground.
            Rectangle destRect = new Rectangle(center.X - (int)mCurrentSize.X / 2,
                (int)mMargin.Y * 3, (int)mCurrentSize.X, (int)mCurrentSize.Y);

            mSpriteBatch.Draw(mInterfaceTexture, destRect, TRect.sRects[(int)TRect.TRectType.FrameCenter], Color.White);
            // borderSrcRect starts as the corner source rectangle and is then reused as the
            // destination of all four corners, each placed just outside a panel corner, so every
            // corner is drawn at the FrameLeftTop size.
            Rectangle borderSrcRect = TRect.sRects[(int)TRect.TRectType.FrameLeftTop];
            Color borderColor = Color.White;
            Vector2 borderSize = new Vector2(borderSrcRect.Width, borderSrcRect.Height);

            // Draw 4 borders.

            borderSrcRect.X = destRect.X - borderSrcRect.Width;
            borderSrcRect.Y = destRect.Y - borderSrcRect.Height;
            mSpriteBatch.Draw(mInterfaceTexture, borderSrcRect, TRect.sRects[(int)TRect.TRectType.FrameLeftTop], borderColor);

            borderSrcRect.X = destRect.Right;
            mSpriteBatch.Draw(mInterfaceTexture, borderSrcRect, TRect.sRects[(int)TRect.TRectType.FrameRightTop], borderColor);

            borderSrcRect.Y = destRect.Bottom;
            mSpriteBatch.Draw(mInterfaceTexture, borderSrcRect, TRect.sRects[(int)TRect.TRectType.FrameRightBottom], borderColor);

            borderSrcRect.X = destRect.X - borderSrcRect.Width;
            mSpriteBatch.Draw(mInterfaceTexture, borderSrcRect, TRect.sRects[(int)TRect.TRectType.FrameLeftBottom], borderColor);

            // Draw 4 edges.
            Color edgeColor = Color.White;
            // The edges take their thickness from the corner size: the top and bottom strips span
            // the panel width, the left and right strips span its height, and each sits just
            // outside the panel.
            Rectangle edgeDestRect = new Rectangle(destRect.X, destRect.Y - borderSrcRect.Height,
                destRect.Width, borderSrcRect.Height);
            mSpriteBatch.Draw(mInterfaceTexture, edgeDestRect, TRect.sRects[(int)TRect.TRectType.FrameTop], edgeColor);
            edgeDestRect.Y = destRect.Bottom;
            mSpriteBatch.Draw(mInterfaceTexture, edgeDestRect, TRect.sRects[(int)TRect.TRectType.FrameBottom], edgeColor);
            edgeDestRect = new Rectangle(destRect.X - borderSrcRect.Width, destRect.Y,
                borderSrcRect.Width, destRect.Height);
            mSpriteBatch.Draw(mInterfaceTexture, edgeDestRect, TRect.sRects[(int)TRect.TRectType.FrameLeft], edgeColor);
            edgeDestRect.X = destRect.Right;
            mSpriteBatch.Draw(mInterfaceTexture, edgeDestRect, TRect.sRects[(int)TRect.TRectType.FrameRight], edgeColor);
        }

        /// <summary>
        /// Skips the panel growth on button A from any of the four pads, or on Z or Enter when pad
        /// 0 is disconnected.
        /// </summary>
        private bool HasNextSignal()
        {
            TInputManager inputManager = BaseGame.InputManager;

            for (int i = 0; i < 4; ++i)
            {
                if (inputManager.HasButtonPressed((PlayerIndex)i, Buttons.A))
                {
                    return true;
                }
            }

            if (!inputManager.CurrentGamePadStates[0].IsConnected)
            {
                if (inputManager.HasKeyPressed(Keys.Z) || inputManager.HasKeyPressed(Keys.Enter))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Start on any pad, or Z when pad 0 is disconnected; Update ignores this signal until the
        /// keyboard is shown.
        /// </summary>
        private bool HasConfirmSignal()
        {
            TInputManager inputManager = BaseGame.InputManager;

            for (int i = 0; i < 4; ++i)
            {
                if (inputManager.HasButtonPressed((PlayerIndex)i, Buttons.Start))
                {
                    return true;
                }
            }

            if (!inputManager.CurrentGamePadStates[0].IsConnected)
            {
                if (inputManager.HasKeyPressed(Keys.Z))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Button X on any pad, or Backspace when pad 0 is disconnected.
        /// </summary>
        private bool HasCancelSignal()
        {
            TInputManager inputManager = BaseGame.InputManager;

            for (int i = 0; i < 4; ++i)
            {
                if (inputManager.HasButtonPressed((PlayerIndex)i, Buttons.X))
                {
                    return true;
                }
            }

            if (!inputManager.CurrentGamePadStates[0].IsConnected)
            {
                if (inputManager.HasKeyPressed(Keys.Back))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Inserts the score at the first slot it strictly beats and shifts the lower entries down
        /// one place, dropping the last. Example: scores 500, 300 and 100 with a score of 350 give
        /// targetIndex 1; the loop copies 300 into slot 2, then slot 1 takes 350, leaving 500, 350,
        /// 300. A score equal to an entry goes below it. A score that beats no entry leaves the
        /// table, the save and the state unchanged.
        /// </summary>
        void Confirm()
        {
            int targetIndex = -1;
            for (int i = 0; i < TSaveData.HighScoreData.Count; ++i)
            {
                if (mScore > TSaveData.HighScoreData.Scores[i])
                {
                    targetIndex = i;
                    break;
                }
            }

            if (targetIndex != -1)
            {
                for (int i = TSaveData.HighScoreData.Count - 1; i > targetIndex; --i)
                {
                    TSaveData.HighScoreData.Scores[i] = TSaveData.HighScoreData.Scores[i - 1];
                    TSaveData.HighScoreData.PlayerNames[i] = TSaveData.HighScoreData.PlayerNames[i - 1];
                }

                TSaveData.HighScoreData.PlayerNames[targetIndex] = mCurrentName.ToString();
                TSaveData.HighScoreData.Scores[targetIndex] = mScore;

                // Saving uses the device that FinishEnterName checked for, and the switch to the
                // result screen happens only after the write.
                TSaveData.Save(BaseGame.StorageDeviceManager.Device, TArcadeState.sHighScoreFileName);
                mHasSaved = true;
                mGameStateManager.SetActiveGameState(new TShowResultState());
            }
        }

        private void FinishEnterName()
        {
            StorageDeviceManager sdm = BaseGame.StorageDeviceManager;

            // With no device, the prompt is raised and nothing is saved this frame; because
            // mHasConfirmed stays set, Update calls back here next frame.
            if (sdm.Device == null)
            {
                sdm.PromptForDevice();
                return;
            }

            if (!mHasSaved)
            {
                Confirm();
            }
        }

        private void BlendBackground(float dt)
        {
            // Both axes grow at 800 px per second and are clamped to the target; with a 1024x576
            // target the height arrives after about 0.72 s and the width after about 1.28 s.
            float blendSpeed = 800 * dt;
            if (mCurrentSize.X < mTargetSize.X)
            {
                mCurrentSize.X += blendSpeed;
                mCurrentSize.X = Math.Min(mCurrentSize.X, mTargetSize.X);
            }
            if (mCurrentSize.Y < mTargetSize.Y)
            {
                mCurrentSize.Y += blendSpeed;
                mCurrentSize.Y = Math.Min(mCurrentSize.Y, mTargetSize.Y);
            }

            // A next input jumps straight to full size, which also ends this state in the same
            // call.
            if (HasNextSignal())
            {
                mCurrentSize = mTargetSize;
            }

            // The exact comparison holds because the Math.Min clamps above land exactly on the
            // target values.
            if (mCurrentSize.X == mTargetSize.X && mCurrentSize.Y == mTargetSize.Y)
            {
                mState = TState.EnterName;
                mGuiManager.GUILayout = mEnterNameLayout;
            }
        }

        void SetupGUI()
        {
            // The layout stays uninstalled until BlendBackground assigns it, which is why
            // DrawFocusButton checks for a null layout.
            mGuiManager = new TGUIManager(BaseGame);
            mGuiManager.LoadFont("Arial");

            mGuiManager.AddSkin("Texture/inGame_HD");
            mGuiManager.AddButtonBound("Black", new Rectangle[] { TRect.sRects[(int)TRect.TRectType.Black] });

            Point size = new Point(50, 50);
            int sizeMarginX = 5;
            // Keyboard origin, 200 px right of the full panel's left edge and at 60% of the center
            // height; at 1280x720 this gives x = 328, y = 216.
            int x = (int)(mCenter.X - mTargetSize.X / 2) + 200;
            int y = (int)(mCenter.Y - mCenter.Y * 0.4f);

            int buttonNum = 0;

            mEnterNameLayout = new TGUILayout(mGuiManager);

            for (int i = 0; i < 3; ++i)
            {
                TButtonGroup buttonGroup = new TButtonGroup();
                mEnterNameLayout.AddButtonGroup(buttonGroup);
                buttonGroup.ButtonDirection = TButtonDirection.Horizontal;
                // Row i drops 0, 1 or 3 buttons from mButtonPerRow; the third row drops 3, not 2.
                int tempButtonPerRow = i;
                if (tempButtonPerRow == 2)
                {
                    tempButtonPerRow = 3;
                }

                if (i == 1)
                {
                    // Caps Lock.
                    int buttonWidth = 130;
                    // The Caps Lock key ends 5 px left of x, beside the second row, and its
                    // UserIndex of -1 keeps OnCapsLock from recasing its label.
                    int tempX = x - buttonWidth - sizeMarginX;
                    int tempY = y + i * (size.Y + sizeMarginX);
                    Rectangle destRect = new Rectangle(tempX, tempY, buttonWidth, size.Y);
                    TButton button = new TButton(mGuiManager, "Black", destRect, 1,  "Caps Lock");
                    buttonGroup.AddButton(button);
                    button.PressEvent += OnCapsLock;
                    button.UserIndex = -1;
                }

                for (int j = 0; j < mButtonPerRow - tempButtonPerRow; ++j)
                {
                    // Each row shifts right by half a key per row (0, 25 and 50 px), and the keys
                    // are 55 px apart.
                    int tempX = x + i * size.X / 2 + j * (size.X + sizeMarginX);
                    int tempY = y + i * (size.Y + sizeMarginX);
                    Rectangle destRect = new Rectangle(tempX, tempY, size.X, size.Y);
                    // The label is the TButtonType name for the running index, and UserIndex
                    // stores that index so OnCapsLock can tell letters apart from Caps Lock and
                    // Space.
                    TButton button = new TButton(mGuiManager, "Black", destRect, 1, ((TButtonType)buttonNum).ToString());
                    buttonGroup.AddButton(button);
                    button.PressEvent += OnButtonRelease;
                    button.UserIndex = buttonNum;
                    buttonNum++;
                }
            }

            // Space Buttomn.
            TButtonGroup spaceButtonGroup = new TButtonGroup();
            mEnterNameLayout.AddButtonGroup(spaceButtonGroup);
            spaceButtonGroup.ButtonDirection = TButtonDirection.Horizontal;
            {
                // The Space bar is five keys wide and sits in a fourth row starting at x + 130 px.
                int tempX = x + 3 * size.X / 2 + (size.X + sizeMarginX);
                int tempY = y + 3 * (size.Y + sizeMarginX);
                Rectangle destRect = new Rectangle(tempX, tempY, size.X * 5, size.Y);
                TButton button = new TButton(mGuiManager, "Black", destRect, 1, "Space");
                spaceButtonGroup.AddButton(button);
                button.UserIndex = -1;
                button.PressEvent += OnSpaceButtonRelease;
            }
        }

        void DrawFocusButton()
        {
            if (mGuiManager.GUILayout != null)
            {
                // Marks the focused button with two 5 px Aqua strips, one above and one below it,
                // by tinting the White source region.
                TButton button = mGuiManager.GUILayout.CurrentFocusButton;
                if (button != null)
                {
                    Rectangle rect = button.DestRect;
                    int margin = 5;
                    Color color = Color.Aqua;

                    // Draw upper
                    Rectangle destRect = new Rectangle(rect.Left, rect.Top - margin, rect.Width, margin);
                    mSpriteBatch.Draw(mInterfaceTexture, destRect, TRect.sRects[(int)TRect.TRectType.White], color);

                    // Draw bottom
                    destRect.Y = rect.Bottom;
                    mSpriteBatch.Draw(mInterfaceTexture, destRect, TRect.sRects[(int)TRect.TRectType.White], color);
                }
            }
        }

        void DrawText()
        {
            DrawTextCenter(mCenters[0], "You entered Hall of Fame!");
            DrawTextCenter(mCenters[1], "Please enter your name! (Max 10 Characters)");
            DrawTextCenter(mCenters[2], mCurrentName.ToString());
            DrawTextCenter(mCenters[3], "Press X to Delete Character   Press Start to confirm");
        }

        void DrawTextCenter(Vector2 center, string text)
        {
            // Centers the text on the given point using its measured size.
            Vector2 textSize = mFont.MeasureString(text);
            Vector2 position = new Vector2(center.X - textSize.X / 2, center.Y - textSize.Y / 2);
            mSpriteBatch.DrawString(mFont, text, position, Color.White);
        }

        void UpdateFocusColor()
        {
            // Each channel becomes a random value in [0.5, 1), so the chosen color is never dark.
            mTargetColor.X = Math.Max(0.5f, (float)mRandom.NextDouble());
            mTargetColor.Y = Math.Max(0.5f, (float)mRandom.NextDouble());
            mTargetColor.Z = Math.Max(0.5f, (float)mRandom.NextDouble());
        }

        void BlendFocusColor(float dt)
        {
            float blendSpeed = 3 * dt;
            if (mCurrentColor.X > mTargetColor.X)
            {
                mCurrentColor.X -= blendSpeed;
                mCurrentColor.X = Math.Min(mCurrentColor.X, mTargetColor.X);
            }
            else
            {
                mCurrentColor.X += blendSpeed;
                mCurrentColor.X = Math.Max(mCurrentColor.X, mTargetColor.X);
            }

            if (mCurrentColor.Y > mTargetColor.Y)
            {
                mCurrentColor.Y -= blendSpeed;
                mCurrentColor.Y = Math.Min(mCurrentColor.Y, mTargetColor.Y);
            }
            else
            {
                mCurrentColor.Y += blendSpeed;
                mCurrentColor.Y = Math.Max(mCurrentColor.Y, mTargetColor.Y);
            }

            if (mCurrentColor.Z > mTargetColor.Z)
            {
                mCurrentColor.Z -= blendSpeed;
                mCurrentColor.Z = Math.Min(mCurrentColor.Z, mTargetColor.Z);
            }
            else
            {
                mCurrentColor.Z += blendSpeed;
                mCurrentColor.Z = Math.Max(mCurrentColor.Z, mTargetColor.Z);
            }

            if (mCurrentColor.X == mTargetColor.X && mCurrentColor.Y == mTargetColor.Y && mCurrentColor.Z == mTargetColor.Z)
            {
                UpdateFocusColor();
            }
        }

        /// <summary>
        /// Appends the label as currently shown, so the Caps Lock state decides the letter's case;
        /// input beyond 10 characters is dropped.
        /// </summary>
        void OnButtonRelease(TButton button, PlayerIndex playerIndex)
        {
            if (mCurrentName.Length < 10)
            {
                mCurrentName.Append(button.ButtonText);
            }
        }

        void OnSpaceButtonRelease(TButton button, PlayerIndex playerIndex)
        {
            if (mCurrentName.Length < 10)
            {
                mCurrentName.Append(" ");
            }
        }

        void OnCapsLock(TButton button, PlayerIndex playerIndex)
        {
            // Only buttons with UserIndex 0 or more are recased, so Caps Lock and Space keep their
            // labels.
            mIsCapsLock = !mIsCapsLock;

            foreach(var buttonGroup in mEnterNameLayout.ButtonGroups)
            {
                foreach(var iterButton in buttonGroup.Buttons)
                {
                    if (iterButton.UserIndex >= 0)
                    {
                        if (mIsCapsLock)
                        {
                            iterButton.ButtonText = iterButton.ButtonText.ToUpper();
                        }
                        else
                        {
                            iterButton.ButtonText = iterButton.ButtonText.ToLower();
                        }
                    }
                }
            }
        }
    }
}
