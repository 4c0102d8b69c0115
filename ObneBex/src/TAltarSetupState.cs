/*
 * Shows a level-select screen for one altar type. On entry it loads the background, font and
 * interface textures and builds a column of level buttons, enabling only levels the save data
 * marks as reached. Each frame it updates the GUI, plays cues for focus moves, cancels and
 * confirms, and returns to the map on a cancel input. Drawing puts the background and title first,
 * then arrows around the focused button and a grade beside each button, and the GUI last. Pressing
 * a button starts an adventure state for this altar at the chosen level, passing the pressing
 * player's index.
 */
#region Using Declarations
using Burst;
using Burst.Audio;
using Burst.Game;
using Burst.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
using System.Text;
#endregion

namespace ObneBex.Game
{
    public class TAltarSetupState : TGameState
    {
        private SpriteBatch mSpriteBatch;
        private Texture2D mBackgroundTexture;
        private Texture2D mInterfaceTexture;
        private SpriteFont mFont;
        private Viewport mViewport;

        private TGUILayout mMainPageLayout;
        private Vector2 mCenter;
        private Vector2 mMargin = new Vector2(20, 20);

        /// <summary>
        /// Selects both which saved clear level unlocks buttons and which grade table DrawGrades
        /// reads.
        /// </summary>
        private TAltarType mAltarType;

        public TAltarSetupState(TAltarType altarType)
        {
            mAltarType = altarType;
        }

        #region TGameState Implementation
        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            TBaseGame game = this.BaseGame;
            mSpriteBatch = new SpriteBatch(game.GraphicsDevice);
            mFont = game.ContentManager.Load<SpriteFont>("Arial");
            mBackgroundTexture = game.ContentManager.Load<Texture2D>("Background/Bkgd_2");
            mInterfaceTexture = game.Content.Load<Texture2D>("Texture//inGame_HD");

            mViewport = game.Viewport;
            mCenter = new Vector2(mViewport.Width / 2, mViewport.Height / 2);
            Rectangle titleSafeArea = mViewport.TitleSafeArea;

            SetupGUI();

            mIsGameStarted = true;
        }

        public override void OnExit()
        {
            base.OnExit();
            // Disposes the sprite batch created in OnEnter.
            mSpriteBatch.Dispose();
        }

        public override void Update(float dt)
        {
            if (!mIsGameExiting)
            {
                mGuiManager.Update(dt);
                ProcessGuiSound();


                // Cancel goes straight back to the map; the level choice itself arrives through
                // button press events.
                if (HasCancelSignal())
                {
                    mGameStateManager.SetActiveGameState(new TAdvMapState());
                }
            }
        }

        public override void Draw(float dt)
        {
            base.Draw(dt);
        }

        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);

            Rectangle dest = new Rectangle(0, 0, mViewport.Width, mViewport.Height);

            // Background, title, arrows and grades share one batch; the GUI manager draws after
            // End, on top of them.
            mSpriteBatch.Begin();
            mSpriteBatch.Draw(mBackgroundTexture, dest, Color.White);
            {
                string text = "Please Choose a level";
                Vector2 size = mFont.MeasureString(text);
                // Centred horizontally by the measured width, 250 pixels above the screen centre.
                mSpriteBatch.DrawString(mFont, text, new Vector2(mViewport.Width / 2 - size.X / 2, mViewport.Height / 2 - 250), Color.White);
            }

            DrawFocusButton();
            DrawGrades();

            mSpriteBatch.End();

            mGuiManager.Draw(dt);
        }

        /// <summary>
        /// True for A on any of the four gamepads; Z or Enter count only while gamepad one is
        /// disconnected.
        /// </summary>
        private bool HasNextSignal()
        {
            TInputManager inputManager = this.BaseGame.InputManager;
            for (int i = 0; i < 4; ++i)
            {
                if (inputManager.HasButtonPressed((PlayerIndex)i, Buttons.A))
                    return true;
            }

            if (!inputManager.CurrentGamePadStates[0].IsConnected)
            {
                if (inputManager.HasKeyPressed(Keys.Z) ||
                    inputManager.HasKeyPressed(Keys.Enter))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True for B on any of the four gamepads; Escape counts only while gamepad one is
        /// disconnected.
        /// </summary>
        private bool HasCancelSignal()
        {
            TInputManager inputManager = this.BaseGame.InputManager;
            for (int i = 0; i < 4; ++i)
            {
                if (inputManager.HasButtonPressed((PlayerIndex)i, Buttons.B))
                    return true;
            }

            if (!inputManager.CurrentGamePadStates[0].IsConnected)
            {
                if (inputManager.HasKeyPressed(Keys.Escape))
                    return true;
            }
            return false;
        }


        #endregion

        private void SetupGUI()
        {
            mGuiManager.LoadFont("Arial");
            mGuiManager.AddSkin("Texture/inGame_HD");

            mGuiManager.AddButtonBound("White", new Rectangle[] { TRect.sRects[(int)TRect.TRectType.White] });
            mGuiManager.AddButtonBound("Black", new Rectangle[] { TRect.sRects[(int)TRect.TRectType.Black] });

            // Add button group
            TButtonGroup buttonGroup = new TButtonGroup();

            // Add button
            Point buttonSize = new Point(140, 40);
            Point buttonPosition = new Point((int)mCenter.X - buttonSize.X / 2, (int)mCenter.Y + 50);
            // Built from the highest level down, each button 40 pixels higher per index, so Level
            // 1 sits at centre plus 50 and higher levels stack upward; the group holds the highest
            // level at index 0.
            for (int i = TAdvState.sMaxLevel - 1; i >= 0; --i)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Level ");
                sb.Append(i + 1);

                TButton button = new TButton(
                    mGuiManager, "Black",
                    new Rectangle(buttonPosition.X, buttonPosition.Y - i * buttonSize.Y, buttonSize.X, buttonSize.Y),
                        1, sb.ToString());
                buttonGroup.AddButton(button);
                button.UserIndex = i;
                button.PressEvent += OnButtonPressed;

                // A level index stays enabled only up to the altar's saved clear level; e.g. a
                // clear level of 0 leaves only Level 1 enabled.
                if (i > TSaveData.HighScoreData.TowerClearLevel[(int)mAltarType])
                    button.IsEnabled = false;

            }

            mMainPageLayout = new TGUILayout(this.mGuiManager);
            mMainPageLayout.AddButtonGroup(buttonGroup);
            mGuiManager.GUILayout = mMainPageLayout;
            // Index sMaxLevel - 1 in the group is the last button added, Level 1.
            mMainPageLayout.FocusButton(0, TAdvState.sMaxLevel - 1);

        }

        private void DrawFocusButton()
        {
            if ((mGuiManager.GUILayout != null) && (mGuiManager.GUILayout.IsVisible))
            {
                TButton focusButton = mGuiManager.GUILayout.CurrentFocusButton;
                Rectangle rect = focusButton.DestRect;
                Rectangle src = TRect.sRects[(int)TRect.TRectType.RightArrow];
                // Centres the arrow on the button; e.g. a button at Y 300, height 40, with a
                // 20-pixel arrow gives 310. The right-pointing arrow goes left of the button and
                // the left-pointing one to its right.
                int offsetY = rect.Y + rect.Height / 2 - src.Height / 2;

                mSpriteBatch.Draw(mInterfaceTexture, new Vector2(rect.X - src.Width, offsetY), src, Color.White);
                mSpriteBatch.Draw(mInterfaceTexture, new Vector2(rect.X + rect.Width, offsetY), TRect.sRects[(int)TRect.TRectType.LeftArrow], Color.White);
            }
        }

        private void DrawGrades()
        {

            // Get the grades
            int[] grades;
            // Any altar type other than Combo, Score or Gem uses the End grades.
            if (mAltarType == TAltarType.Combo)
            {
                grades = TSaveData.HighScoreData.AltarOfComboGrade;
            }
            else if (mAltarType == TAltarType.Score)
            {
                grades = TSaveData.HighScoreData.AltarOfScoreGrade;
            }
            else if (mAltarType == TAltarType.Gem)
            {
                grades = TSaveData.HighScoreData.AltarOfGemGrade;
            }
            else
            {
                grades = TSaveData.HighScoreData.AltarOfEndGrade;
            }

            Rectangle space = TRect.sRects[(int)TRect.TRectType.LeftArrow];
            List<TButton> buttons = mGuiManager.GUILayout.ButtonGroups[0].Buttons;

            // Buttons run from highest level to lowest, so buttons[i] shows level index Count-1-i;
            // with three buttons, buttons[0] reads grades[2].
            int offset = buttons.Count - 1;
            for (int i = 0; i < buttons.Count; ++i)
            {
                // The saved grade is an offset from TRect.TRectType.D; a sum of 0 or less draws
                // nothing, and otherwise the sprite drawn is sRects[grade - 1].
                int grade = grades[offset - i] + (int)TRect.TRectType.D;
                if (grade > 0)
                {
                    // Drawn right of the button, leaving a gap the width of the arrow sprite.
                    Vector2 pos = new Vector2(buttons[i].DestRect.Right + space.Width, buttons[i].DestRect.Y + 3);
                    mSpriteBatch.Draw(mInterfaceTexture, pos, TRect.sRects[grade - 1], Color.White);
                }
            }
        }


        /// <summary>
        /// Plays nothing unless a layout with a focused button exists; a confirm on a disabled
        /// button gets a different cue than on an enabled one.
        /// </summary>
        protected void ProcessGuiSound()
        {
            if ((mGuiManager.GUILayout == null) || (mGuiManager.GUILayout.CurrentFocusButton == null))
                return;

            if (mGuiManager.HasMoveFocus())
            {
                TAudioManager.PlayCue2D("Se_10");
            }

            if (mGuiManager.mHasCancelAction)
            {
                TAudioManager.PlayCue2D("Se_12");
            }

            if (mGuiManager.mHasConfirmAction &&
                (mGuiManager.GUILayout != null) &&
                (mGuiManager.GUILayout.CurrentFocusButton != null))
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

        private void OnButtonPressed(TButton button, PlayerIndex playerIndex)
        {
            // UserIndex holds the zero-based level index set in SetupGUI.
            mGameStateManager.SetActiveGameState(new TAdvState(this.mAltarType, button.UserIndex, playerIndex));
        }
    }
}
