/*
 * Runs one adventure-mode level: a single-player battle where the player must reach per-level
 * goals for combo count, longest combo, score or gem counts within a time limit. The constructor
 * chooses the goals and time limit from the static tables by altar type and level index. OnEnter
 * lays out the HUD and builds the end-of-level buttons. Each Update checks the goals; on success
 * it ranks the run, records grades in TSaveData, stops the music and grows a result box. Once the
 * box is fully open the buttons appear, leading to the next level, a replay, or a save followed by
 * a return to the map through ProcessExit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Burst;
using Burst.Game;
using Burst.GUI;

namespace ObneBex.Game
{
    public class TAdvState : TBattleState
    {
        /// <summary>
        /// Number of levels per altar. Every table below has one entry per level, indexed by
        /// mCurrentLevel from 0 to sMaxLevel - 1.
        /// </summary>
        public static int sMaxLevel = 7;
        //
        // Arcade mode conditions

        static int[] sTargetComboCount = new int[] { 20, 20, 0, 30, 0, 50, 80 };
        /// <summary>
        /// A zero entry switches that goal off. IsAllConditionsFulfilled and DrawGoal skip any
        /// target that is not positive.
        /// </summary>
        static int[] sTargetComboMax = new int[] { 0, 0, 4, 0, 5, 5, 6 };
        /// <summary>
        /// Minutes allowed on a combo altar at each level. SetupEnd uses the largest of the three
        /// time limits for the same level.
        /// </summary>
        static int[] sComboTimeLimit = new int[] { 10, 8, 10, 10, 10, 10, 10 };

        /// <summary>
        /// Every entry is positive, so the score goal is always active on score and end altars.
        /// </summary>
        static double[] sTargetScore = new double[] { 2000.0, 3500.0, 4500.0, 6000.0, 8000.0, 10000.0, 12000.0 };
        static int[] sScoreTimeLimit = new int[] { 8, 8, 8, 8, 10, 10, 10 };

        /// <summary>
        /// Count that each gem type from index 1 upward must reach on gem and end altars.
        /// </summary>
        static int[] sTargetGemCount = new int[] { 40, 70, 100, 130, 160, 180, 200 };
        static int[] sGemTimeLimit = new int[] { 8, 8, 8, 8, 8, 8, 8 };
        /// <summary>
        /// BlendBackground lasts while the result box grows, and BlendEnd starts once it reaches
        /// full size. Update only hands the end-of-level buttons to the GUI manager in BlendEnd.
        /// </summary>
        public enum TResultState
        {
            BlendBackground, BlendEnd
        }
        SpriteFont mFont;
        // display
        Vector2[] mTimeLeftTop;
        /// <summary>
        /// Two positions: the Level label and the level digit.
        /// </summary>
        Vector2[] mLevelLeftTop;
        // result
        Vector2 mDisplayEndStringLeftTop;
        /// <summary>
        /// Holds mIsGameEnded from the previous Update, so Update can act once on the frame the
        /// game ends.
        /// </summary>
        bool mLastIsGameEnded;
        TGUILayout mGameEndLayout;
        TResultState mResultState;
        /// <summary>
        /// Grade from 1 to 4 set by CalculateRank, where 4 is best. DrawResult maps rank 1 to the D
        /// rectangle.
        /// </summary>
        int mRank;
        /// <summary>
        /// Half-width and half-height of the result box, grown each frame toward
        /// mTargetResultBackgroundSize.
        /// </summary>
        Vector2 mResultBackgroundSize;
        Vector2 mTargetResultBackgroundSize;
        float mWordRatio = 0.5f;
        Vector2 mCenter;   
        TButton mNextLevelButton;
        #region condition
        /// <summary>
        /// Goals left at zero are off. SetupConditions only fills the goals for the current altar
        /// type, except the end altar, which gets all of them.
        /// </summary>
        int mTargetComboCount;
        int mTargetComboMax;
        double mTargetScore;
        int mTargetGemCount;
        Rectangle mInstructionBound;
        #endregion

        #region save
        TAltarType mAltarType;
        int mCurrentLevel;
        /// <summary>
        /// Full time limit of the level. CalculateRank divides the remaining time by it.
        /// </summary>
        TimeSpan mMaxTime; // record grade
        #endregion
        #region player
        TPlayer mPlayer;
        PlayerIndex mPlayerIndex;
        #endregion
        #region exit
        /// <summary>
        /// Set by the return-to-map button. While it is set, Update calls ProcessExit every frame
        /// until the save has happened.
        /// </summary>
        bool mIsExiting;
        /// <summary>
        /// Keeps ProcessExit from saving and switching state more than once.
        /// </summary>
        bool mHasSaved;
        #endregion
        public TAdvState(TAltarType altarType, int level, PlayerIndex playerIndex)
            : base()
        {
            mAltarType = altarType;
            mCurrentLevel = level;
            mPlayerIndex = playerIndex;
            // Conditions are set here, before OnEnter, so mTimeRemain already holds the level's
            // limit when the state starts.
            SetupConditions();
        }

        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            Viewport port = BaseGame.Viewport;
            int viewWidth = port.Width;

            // A quarter of the viewport height with mWordRatio at 0.5. Used only to place
            // mDisplayEndStringLeftTop.
            float wordHeight = port.Height * 0.5f * mWordRatio;

            mCenter = new Vector2(port.Width / 2, port.Height / 2);

            // display
            Vector2 screenLeftTop = new Vector2(port.Width * 0.5f, port.Height * 0.5f - 137.0f);
            Rectangle titleRect = TRect.sRects[(int)TRect.TRectType.Title];
            int shiftRight = 55;
            // The goal panel starts 20 px right of screen centre at the top of the grid. This line
            // needs mPlayer to be non-null, and SetupPlayers is what assigns it.
            mInstructionBound = new Rectangle((int)screenLeftTop.X + 20, mPlayer.Grid.MiddleTop.Y, 300, 300);
            // time
            Rectangle clockRect = TRect.sRects[(int)TRect.TRectType.Time];
            float oldX = screenLeftTop.X - clockRect.Width / 2 + shiftRight;
            // Five slots: clock label, minutes, colon, then two seconds slots 20 px apart. The
            // last slot is only used when the seconds are below 10.
            mTimeLeftTop = new Vector2[] { 
                new Vector2(oldX,
                            screenLeftTop.Y),
                        new Vector2(oldX + clockRect.Width +  20,
                            screenLeftTop.Y +  3),
                        new Vector2(oldX + clockRect.Width + 40,
                              screenLeftTop.Y +  3),
                        new Vector2(oldX + clockRect.Width + 60,
                              screenLeftTop.Y +  3),
                        new Vector2(oldX + clockRect.Width + 80,
                              screenLeftTop.Y +  3),
            };
            // level
            Rectangle levelRect = TRect.sRects[(int)TRect.TRectType.Level];
            // Level label first, then the slot for the single level digit, 3 px lower to line up
            // with the label.
            mLevelLeftTop = new Vector2[]
            {
                     new Vector2(screenLeftTop.X - levelRect.Width / 2 + shiftRight,
                     screenLeftTop.Y - levelRect.Height - titleRect.Height), 
                         new Vector2(screenLeftTop.X - titleRect.Width / 2 + shiftRight + levelRect.Width,
                     screenLeftTop.Y - levelRect.Height - titleRect.Height + 3),
            };

            // result
            mDisplayEndStringLeftTop = new Vector2(screenLeftTop.X + 60, wordHeight + 200);
            {
                // board
                // Display moving board from right
                Point point = mPlayer.Grid.LeftBottom;
                // Puts the grid's right edge 50 px left of screen centre. For example, a 1280-wide
                // viewport and a 400-wide grid give X = 640 - 50 - 400 = 190.
                point.X = ((int)screenLeftTop.X - 50) - mPlayer.Grid.Bounds.Width;
                mPlayer.Grid.LeftBottom = point;
            } // result

            mFont = BaseGame.ContentManager.Load<SpriteFont>("Arial");

            SetupGUI();

            // The result box starts at zero size and grows to half-extents of 350 by 250, a full
            // box of 700 by 500.
            mResultBackgroundSize = Vector2.Zero;
            mTargetResultBackgroundSize = new Vector2(350.0f, 250.0f);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            if (!mIsGameEnded)
            {
                TInputManager inputManager = BaseGame.InputManager;
            }

            // check if all conditions fullfill, then end the game
            if (!mIsGameEnded)
            {
                // Checked only while the game is running, so this path ranks the run and writes
                // grades at most once per level.
                if (IsAllConditionsFulfilled())
                {
                    mIsGameEnded = true;
                    CalculateRank();
                }
            }

            // change content
            if (mLastIsGameEnded != mIsGameEnded && mIsGameEnded)
            {
                // Runs only on the frame mIsGameEnded turns true, because mLastIsGameEnded still
                // holds false at that point.
                BaseGame.StopMusic();
            }
            mLastIsGameEnded = mIsGameEnded;

            // gui update when paused
            if (mIsGamePaused)
            {
                // Installs the pause layout once instead of on every frame.
                if (mGuiManager.GUILayout == null)
                {
                    mGuiManager.GUILayout = mPauseLayout;
                }
            }

            // display result when the game is ended
            if (mResultState == TResultState.BlendEnd)
            {
                // gui update when result blending ended
                if (mGuiManager.GUILayout == null)
                {
                    // The end-of-level layout is installed only after the result box has fully
                    // opened.
                    mGuiManager.GUILayout = mGameEndLayout; 
                    // Next Level is disabled after a loss or when the current level is the last
                    // index, 6.
                    if(mWorld.IsTeamLose[0]||mCurrentLevel >= TAdvState.sMaxLevel - 1)
                    {
                        mNextLevelButton.IsEnabled = false;
                    }
                }
                // The buttons respond only while the base state is not already exiting.
                if (!mIsGameExiting)
                {
                    mGuiManager.Update(dt);
                    ProcessGuiSound();
                }
            }
            if (mIsExiting)
            {
                // Retried every frame until a storage device exists and the save is done.
                ProcessExit();
            }
        }

        public override void Draw(float dt)
        {
            base.Draw(dt);
        }

        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);
            // Draw interface
            {
                mSpriteBatch.Begin();

                mGridRenderer.DrawMessage(TRect.TRectType.Level, mLevelLeftTop[0]);
                // Levels are stored from 0 but shown from 1.
                mGridRenderer.DrawSingleDigitNumber(mCurrentLevel+1, mLevelLeftTop[1]);

                mGridRenderer.DrawMessage(TRect.TRectType.Time, mTimeLeftTop[0]);
                mGridRenderer.DrawNumberRightAlign(mTimeRemain.Minutes, mTimeLeftTop[1]);
                mGridRenderer.DrawMessage(TRect.TRectType.Colon, mTimeLeftTop[2]);
                
                // Pads the seconds to two digits. For example, 1:07 draws 0 in slot 3 and 7 in
                // slot 4, while 1:42 draws 42 starting at slot 3.
                if (mTimeRemain.Seconds < 10)
                {
                    mGridRenderer.DrawNumberLeftAlign(0, mTimeLeftTop[3]);
                    mGridRenderer.DrawNumberLeftAlign(mTimeRemain.Seconds, mTimeLeftTop[4]);
                }
                else
                {
                    mGridRenderer.DrawNumberLeftAlign(mTimeRemain.Seconds, mTimeLeftTop[3]);
                }
                       
                DrawGoal();
                // draw end result
                if (mIsGameEnded)
                {
                    // Advances and draws the result box inside this batch, so it lies over the
                    // HUD.
                    DisplayResult(dt);
                }
                mSpriteBatch.End();

                // The pause menu is drawn after the HUD batch so it sits on top. The focus arrows
                // and the instruction text are drawn in a separate batch.
                if (mIsGamePaused)
                {
                    mGuiManager.Draw(dt);
                    mSpriteBatch.Begin();
                    DrawFocusButton();
                    DrawInstruction();
                    mSpriteBatch.End();
                }

                if (mIsGameEnded)
                {
                    // Once the countdown has finished or the player has lost, the end buttons and
                    // focus arrows are drawn. Otherwise the result box is drawn again in its own
                    // batch.
                    if (mCurrentCountDownTime <= 0.0f || mWorld.IsTeamLose[0])
                    {
                        mGuiManager.Draw(dt);
                        mSpriteBatch.Begin();
                        DrawFocusButton();
                        mSpriteBatch.End();
                    }
                    else
                    {
                        mSpriteBatch.Begin();
                        // display result (blending,etc)
                        DisplayResult(dt);
                        mSpriteBatch.End();
                    }
                }
            } // interface
        }

        protected override void SetupPlayers()
        {
            TBaseGame game = BaseGame;
            // One player only, in world slot 0, seeded from the state's random generator. Its
            // controller reads input for mPlayerIndex.
            TPlayer player = new TPlayer();
            player.SetSeed(mRandom.Next());
            mWorld.AddPlayer(player, 0);
            mPlayerControllers.Add(new TPlayerController(player, game.InputManager, (int)mPlayerIndex));
            mPlayer = player;
        }

        private void SetupGUI()
        {
            // Stacks three 400 by 50 buttons 60 px apart, the first 90 px above centre. For
            // example, on a 720-high viewport centre.Y is 360, so the buttons sit at Y 270, 330
            // and 390.
            Point center = new Point(mViewport.Width / 2, mViewport.Height / 2);
            mGameEndLayout = new TGUILayout(mGuiManager);
            int buttonSetSpacing = 10;
            Point buttonSize = new Point(400, 50);

            Point buttonSetLeftTop = new Point(center.X - buttonSize.X / 2, 
                    center.Y - buttonSize.Y * 3 - buttonSetSpacing * 2);

            int addY = center.Y - buttonSize.Y * 2 + buttonSetSpacing;
            TButtonGroup buttonGroup = new TButtonGroup();
            // Kept in mNextLevelButton so Update can disable it after a loss or on the last level.
            TButton button = new TButton(mGuiManager, "Black", new Rectangle(center.X - buttonSize.X / 2, addY, buttonSize.X, buttonSize.Y), 1, "To Next Level");
            buttonGroup.AddButton(button);
            button.PressEvent += ToNextLevel;
            mNextLevelButton = button;


            addY += buttonSize.Y + buttonSetSpacing;
            button = new TButton(mGuiManager, "Black", new Rectangle(center.X - buttonSize.X / 2, addY, buttonSize.X, buttonSize.Y), 1, "Play Again");
            buttonGroup.AddButton(button);
            button.PressEvent += PlayAgain;

            addY += buttonSize.Y + buttonSetSpacing;
            button = new TButton(mGuiManager, "Black", new Rectangle(center.X - buttonSize.X / 2, addY, buttonSize.X, buttonSize.Y), 1, "Save And Return To Map");
            buttonGroup.AddButton(button);
            button.PressEvent += ReturnToMap;

            mGameEndLayout.AddButtonGroup(buttonGroup);
        }

        private void DrawFocusButton()
        {
            // Draws a left and a right arrow beside the focused button, centred on it vertically.
            // Nothing is drawn when there is no layout or it is hidden.
            if (mGuiManager.GUILayout != null && mGuiManager.GUILayout.IsVisible)
            {
                TButton button = mGuiManager.GUILayout.CurrentFocusButton;
                Rectangle buttonRect = button.DestRect;

                Rectangle leftRect = TRect.sRects[(int)TRect.TRectType.LeftArrow];
                int top = buttonRect.Y + buttonRect.Height / 2 - leftRect.Height / 2;

                mSpriteBatch.Draw(mInterfaceTexture,
                    new Vector2(buttonRect.X - leftRect.Width, top),
                    leftRect, Color.White);
                mSpriteBatch.Draw(mInterfaceTexture,
                   new Vector2(buttonRect.X + buttonRect.Width, top),
                   TRect.sRects[(int)TRect.TRectType.RightArrow], Color.White);
            }
        }

        /// <summary>
        /// Draws the Goal header, then one row per goal, each 30 px below the previous one. It uses
        /// the same positive-target tests as IsAllConditionsFulfilled, so the panel lists exactly
        /// the goals that decide the win.
        /// </summary>
        private void DrawGoal()
        {
            int spacing = 10;
            int lineSpacing = 30;
            Vector2 leftTop = new Vector2(mInstructionBound.X, mViewport.Height / 2 - 100);
            Point nextLeftTop = new Point(mInstructionBound.X, mInstructionBound.Y);

            // instruction
            mSpriteBatch.Draw(mInterfaceTexture, leftTop, TRect.sRects[(int)TRect.TRectType.Goal], Color.White);
            nextLeftTop.Y += lineSpacing + spacing * 2;
            leftTop.Y += lineSpacing + spacing * 2;
            if (mTargetComboCount > 0)
            {
                // combo no string
                mSpriteBatch.Draw(mInterfaceTexture, leftTop, TRect.sRects[(int)TRect.TRectType.Combo], Color.White);
                // colon
                float leftX = leftTop.X + TRect.sRects[(int)TRect.TRectType.Combo].Width;
                mSpriteBatch.Draw(mInterfaceTexture, new Vector2(leftX, leftTop.Y), TRect.sRects[(int)TRect.TRectType.Colon], Color.White);
                leftX += TRect.sRects[(int)TRect.TRectType.Colon].Width + spacing * 2;
                // combo count no/target count count
                DrawFraction(mPlayer.Grid.TotalComboCount, mTargetComboCount, new Vector2(leftX, leftTop.Y));
                leftTop.Y += lineSpacing;
            }
            if (mTargetComboMax > 0)
            {
                // combo no string
                mSpriteBatch.Draw(mInterfaceTexture, leftTop, TRect.sRects[(int)TRect.TRectType.Max], Color.White);
                // colon
                float leftX = leftTop.X + TRect.sRects[(int)TRect.TRectType.Combo].Width;
                // The colon's X uses the Combo label width, so it lines up with the colon in the
                // combo row.
                mSpriteBatch.Draw(mInterfaceTexture, new Vector2(leftX, leftTop.Y), TRect.sRects[(int)TRect.TRectType.Colon], Color.White);
                leftX += TRect.sRects[(int)TRect.TRectType.Colon].Width + spacing * 2;
                // combo count no/target count count
                DrawFraction(mPlayer.Grid.MaxComboCount, mTargetComboMax, new Vector2(leftX, leftTop.Y));
                leftTop.Y += lineSpacing;
            }
            if (mTargetScore > 0)
            {
                // score string
                mSpriteBatch.Draw(mInterfaceTexture, leftTop, TRect.sRects[(int)TRect.TRectType.Score], Color.White);
                // Score and target are cast to int for display, which drops any fraction.
                DrawFraction((int)mPlayer.Score, (int)mTargetScore, new Vector2(leftTop.X + TRect.sRects[(int)TRect.TRectType.Score].Width + spacing * 2, leftTop.Y));
                leftTop.Y += lineSpacing;
            }
            if (mTargetGemCount > 0)
            {
                // gem string
                mSpriteBatch.Draw(mInterfaceTexture, leftTop, TRect.sRects[(int)TRect.TRectType.Gems], Color.White);
                // Gem rows start half a line higher. Gem i is drawn at i times the height of gem
                // 1, so every gem row shares one height, and each icon sits 5 px above its count.
                leftTop.Y -= lineSpacing / 2;
                float[] gemsCount = mPlayer.Grid.GemsCount;
                List<Rectangle> gemRect = mGridRenderer.GemBounds;
                // Index 0 of the gem types is skipped, the same as in IsAllConditionsFulfilled.
                for (int i = 1; i < (int)TGemType.GemTypeCount; ++i)
                {
                    mSpriteBatch.Draw(mInterfaceTexture, 
                        new Vector2(leftTop.X, leftTop.Y + gemRect[1].Height * i - 5),
                        gemRect[i], Color.White);
                    DrawFraction((int)gemsCount[i], mTargetGemCount, new Vector2(leftTop.X + 50, leftTop.Y + i * (gemRect[1].Height)));
                }
                leftTop.Y += lineSpacing + spacing;
            }
        }

        /// <summary>
        ///  Draw number1:number2, based on the left
        /// </summary>
        /// <param name="number"></param>
        /// <param name="leftTop"></param>
        private void DrawFraction(int number, int baseNumber, Vector2 leftTop)
        {
            // Moves right 20 px for each unit that DrawNumberLeftAlign returns, treating that
            // value as the digit count. For example, a return of 3 shifts the slash 60 px.
            int numberLength = mGridRenderer.DrawNumberLeftAlign(number, leftTop);
            leftTop.X += numberLength * 20;
            mSpriteBatch.Draw(mInterfaceTexture, leftTop, TRect.sRects[(int)TRect.TRectType.Slash], Color.White);
            leftTop.X += TRect.sRects[(int)TRect.TRectType.Slash].Width;
            mGridRenderer.DrawNumberLeftAlign(baseNumber, leftTop);
        }

        /// <summary>
        /// Any altar type other than combo, score or gem falls to SetupEnd, which turns on every
        /// goal that has a nonzero table entry.
        /// </summary>
        private void SetupConditions()
        {
            if (mAltarType == TAltarType.Combo)
            {
                SetupCombo();
            }
            else if (mAltarType == TAltarType.Score)
            {
                SetupScore();
            }
            else if (mAltarType == TAltarType.Gem)
            {
                SetupGems();
            }
            else
            {
                SetupEnd();
            }
        }

        private void SetupCombo()
        {         
            // For example, level 0 on a combo altar asks for 20 combos, has the longest-combo goal
            // off (0), and allows 10 minutes.
            mTargetComboCount = sTargetComboCount[mCurrentLevel];
            mTargetComboMax = sTargetComboMax[mCurrentLevel];
            mTimeRemain = new TimeSpan(0, sComboTimeLimit[mCurrentLevel], 0);
            mMaxTime = mTimeRemain;
        }
        private void SetupScore()
        {
            mTargetScore = sTargetScore[mCurrentLevel];
            mTimeRemain = new TimeSpan(0, sScoreTimeLimit[mCurrentLevel], 0);
            mMaxTime = mTimeRemain;
        }
        private void SetupGems()
        {
            mTargetGemCount = sTargetGemCount[mCurrentLevel];
            mTimeRemain = new TimeSpan(0, sGemTimeLimit[mCurrentLevel], 0);
            mMaxTime = mTimeRemain;
        }

        /// <summary>
        /// Takes the longest of the three limits; level index 4 gives max(8, 10, 10) = 10 minutes.
        /// All four goal kinds apply, and zero entries still switch a goal off.
        /// </summary>
        private void SetupEnd()
        {
            int maxMinutes = Math.Max(sGemTimeLimit[mCurrentLevel], Math.Max(sScoreTimeLimit[mCurrentLevel], sComboTimeLimit[mCurrentLevel]));
            mTimeRemain = new TimeSpan(0, maxMinutes, 0);
            mMaxTime = mTimeRemain;

            mTargetComboCount = sTargetComboCount[mCurrentLevel];
            mTargetComboMax = sTargetComboMax[mCurrentLevel];
            mTargetScore = sTargetScore[mCurrentLevel];
            mTargetGemCount = sTargetGemCount[mCurrentLevel];
        }

        /// <summary>
        /// Returns false at the first active goal not yet met. The comparisons use "less than", so
        /// reaching a target exactly counts as meeting it.
        /// </summary>
        private bool IsAllConditionsFulfilled()
        {
            if (mTargetComboCount > 0)
            {
                if (mPlayer.Grid.TotalComboCount < mTargetComboCount)
                {
                    return false;
                }
            }
            if (mTargetComboMax > 0)
            {
                if (mPlayer.Grid.MaxComboCount < mTargetComboMax)
                {
                    return false;
                }
            }
            if (mTargetScore > 0)
            {
                if (mPlayer.Score < mTargetScore)
                {
                    return false;
                }
            }
            if (mTargetGemCount > 0)
            {
                float[] gems = mPlayer.Grid.GemsCount;
                // Every gem type from index 1 must reach the target, so a single type falling
                // short keeps the game running.
                for (int i = 1; i < gems.Length; ++i)
                {
                    if ((int)gems[i] < mTargetGemCount)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Grows the box before drawing it, so each frame shows the new size. The text appears only
        /// after the box has fully opened.
        /// </summary>
        private void DisplayResult(float dt)
        {
            if (mResultState == TResultState.BlendBackground)
            {
                BlendResultBackground(dt);
            }
            DrawBackground();

            if (mResultState != TResultState.BlendBackground)
            {
                DrawResult();
            }
        }

        private void BlendResultBackground(float dt)
        {
            // Adds 300 px per second to both half-extents, then clamps them. Y reaches 250 in
            // about 0.83 s and X reaches 350 in about 1.17 s. The clamp makes the equality test
            // exact, so the state switches to BlendEnd as soon as both are full.
            float blendStep = 300.0f * dt;

            mResultBackgroundSize.X += blendStep;
            mResultBackgroundSize.Y += blendStep;
            mResultBackgroundSize.X = Math.Min(mResultBackgroundSize.X, mTargetResultBackgroundSize.X);
            mResultBackgroundSize.Y = Math.Min(mResultBackgroundSize.Y, mTargetResultBackgroundSize.Y);
            if (mResultBackgroundSize.X == mTargetResultBackgroundSize.X &&
                mResultBackgroundSize.Y == mTargetResultBackgroundSize.Y)
            {
                mResultState = TResultState.BlendEnd;
            }
        }

        private void DrawBackground()
        {
            // The box is centred on the screen at twice the half-extents and drawn black at 0.8
            // alpha.
            Rectangle background = new Rectangle(
                (int)(mCenter.X - mResultBackgroundSize.X),
                (int)(mCenter.Y - mResultBackgroundSize.Y),
                (int)mResultBackgroundSize.X * 2,
                (int)mResultBackgroundSize.Y * 2
                );
            mSpriteBatch.Draw(mInterfaceTexture, background, TRect.sRects[
                (int)TRect.TRectType.Black], new Color(Color.Black, 0.8f));
        }

        /// <summary>
        /// Display which one result is noticable.
        /// </summary>
        private void DrawResult()
        {
            mGuiManager.SpriteBatch.Begin();

            // string
            float leftY = (mCenter.Y - 200.0f);
            // A lost level shows only an encouragement line. A won level shows the rank and, on
            // the last level, a closing line.
            if (mWorld.IsTeamLose[0])
            {
                TDrawHelper.DrawStringCenter(mSpriteBatch, mFont, "You are almost there!", new Vector2(mCenter.X, leftY));
            }
            else
            {
                TDrawHelper.DrawStringCenter(mSpriteBatch, mFont, "Congratulations!", new Vector2(mCenter.X, leftY));
                leftY += 30;
                // The rank image is placed at the right end of the centred text, half the measured
                // width right of centre and 2 px higher. Rank 1 uses the D rectangle, and each
                // higher rank uses the next TRectType entry.
                Vector2 wordSize = TDrawHelper.DrawStringCenter(mSpriteBatch, mFont, "You got Rank ", new Vector2(mCenter.X, leftY));
                // display rank image
                mSpriteBatch.Draw(mInterfaceTexture,
                    new Vector2(mCenter.X + wordSize.X / 2, leftY - 2),
                    TRect.sRects[(int)(TRect.TRectType.D) + mRank - 1],
                    Color.White);
                // Extra line on the last level index. The end altar gets its own message.
                if (mCurrentLevel >= TAdvState.sMaxLevel - 1)
                {
                    leftY += 30;
                    // final level HighScore
                    if (mAltarType == TAltarType.End)
                    {
                        TDrawHelper.DrawStringCenter(mSpriteBatch, mFont, "You are the King of Altars!!", new Vector2(mCenter.X, leftY));
                    }
                    else
                    {
                        TDrawHelper.DrawStringCenter(mSpriteBatch, mFont, "You have clear all levels of this Altar!", new Vector2(mCenter.X, leftY));
                    }
                }
            }

            mGuiManager.SpriteBatch.End();
        }

        /// <summary>
        /// Grades the run by the share of time left: above 50% gives 4, above 35% gives 3, above
        /// 15% gives 2, and anything else gives 1. For example, 5 of 8 minutes left is 0.625 and
        /// gives 4, while 2 of 8 is 0.25 and gives 2.
        /// </summary>
        private void CalculateRank()
        {
            // calculate time
            float timeProportion = (float)(mTimeRemain.TotalMilliseconds / mMaxTime.TotalMilliseconds);
            if (timeProportion > 0.50f)
            {
                mRank = 4;
            }
            else if (timeProportion > 0.35f)
            {
                mRank = 3;
            }
            else if (timeProportion > 0.15f)
            {
                mRank = 2;
            }
            else
            {
                mRank = 1;
            }

            // Keeps the best grade ever reached for this altar and level. This changes TSaveData
            // in memory only; ProcessExit writes it to storage.
            if(mAltarType == TAltarType.Combo)
            {
                TSaveData.HighScoreData.AltarOfComboGrade[mCurrentLevel] 
                    = Math.Max(mRank, TSaveData.HighScoreData.AltarOfComboGrade[mCurrentLevel]);
            }
            else if (mAltarType == TAltarType.Score)
            {
                TSaveData.HighScoreData.AltarOfScoreGrade[mCurrentLevel]
                   = Math.Max(mRank, TSaveData.HighScoreData.AltarOfScoreGrade[mCurrentLevel]);
            }
            else if (mAltarType == TAltarType.Gem)
            {
                TSaveData.HighScoreData.AltarOfGemGrade[mCurrentLevel]
                   = Math.Max(mRank, TSaveData.HighScoreData.AltarOfGemGrade[mCurrentLevel]);
            }
            else if (mAltarType == TAltarType.End)
            {
                TSaveData.HighScoreData.AltarOfEndGrade[mCurrentLevel]
                 = Math.Max(mRank, TSaveData.HighScoreData.AltarOfEndGrade[mCurrentLevel]);
            }
            // Keeps the highest level reached, so replaying an earlier level never locks later ones.
            TSaveData.HighScoreData.TowerClearLevel[(int)mAltarType]
                = Math.Max(mCurrentLevel + 1, TSaveData.HighScoreData.TowerClearLevel[(int)mAltarType]);
        }

        private void ProcessExit()
        {
            // Without a device, it asks for one and returns. Update keeps calling this method
            // while mIsExiting is set, so the save runs on a later frame once a device exists.
            StorageDeviceManager manager = BaseGame.StorageDeviceManager;
            if (manager.Device == null)
            {
                manager.PromptForDevice();
                return;
            }

            if (!mHasSaved)
            {
                mHasSaved = true;
                // Saves under the file name defined on TArcadeState, then switches to the
                // adventure map.
                TSaveData.Save(manager.Device, TArcadeState.sHighScoreFileName);

                mGameStateManager.SetActiveGameState(new TAdvMapState());
            }
        }

        private void ToNextLevel(TButton button, PlayerIndex playerIndex)
        {
            if (mCurrentLevel < sMaxLevel)
            {
                // Starts a new state at the next level for whichever player pressed the button.
                mGameStateManager.SetActiveGameState(new TAdvState(mAltarType, mCurrentLevel + 1, playerIndex));
            }
        }

        private void PlayAgain(TButton button, PlayerIndex playerIndex)
        {
            // A new instance re-runs SetupConditions, so time, goals and grid all start fresh at
            // the same level.
            mGameStateManager.SetActiveGameState(new TAdvState(mAltarType, mCurrentLevel, playerIndex));
        }

        private void ReturnToMap(TButton button, PlayerIndex playerIndex)
        {
            // Only sets the flag. Saving and leaving happen in ProcessExit, called from Update.
            mIsExiting = true;
        }
    }
}
