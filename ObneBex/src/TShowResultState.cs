/*
 * Shows the high-score screen as a three-phase sequence selected by mState. First a menu frame
 * grows from nothing to 80% of the viewport; then each score row rises from below the screen into
 * place, one after another; finally a confirm press returns to the title state. Update dispatches
 * through mUpdateFunctions, and DrawInterface draws the background, frame, heading image and all
 * rows every frame from the positions those phases move. Rank, name and score come from
 * TSaveData.HighScoreData in table order.
 */
namespace ObneBex.Game
{
    using System;
    using System.Linq;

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

    public class TShowResultState : TGameState
    {
        /// <summary>
        /// Values double as indexes into mUpdateFunctions; StateCount only counts the phases.
        /// </summary>
        public enum TState
        {
            BlendBackground = 0,
            ShowScores,
            BlendEnd,


            StateCount,
        }


        public delegate void TUpdateFunction(float dt);

        // Graphics
        private SpriteBatch mSpriteBatch;

        // Texture & Skin
        private Texture2D mBackgroundTexture;
        private Texture2D mInterfaceTexture;
        private SpriteFont mFont;

        private TGridRenderer mGridRenderer;

        private Viewport mViewport;

        /// <summary>
        /// Starts at its default value, BlendBackground, because OnEnter never sets it.
        /// </summary>
        private TState mState;
        private TUpdateFunction[] mUpdateFunctions;


        // Paramters for blend background
        private Vector2 mCenter;
        /// <summary>
        /// Frame size drawn by DrawMenuBackgroundFrame. It grows from zero to mTargetSize during
        /// BlendBackground.
        /// </summary>
        private Vector2 mCurrentSize;
        private Vector2 mTargetSize;


        // Paramters for display scores
        private Vector2 mMargin = new Vector2(20, 20);
        private Vector2 mHighScoreLeftTop;

        /// <summary>
        /// Row currently rising in ShowScores. Rows before it are at their targets, and rows after
        /// it wait below the screen.
        /// </summary>
        private int mCurrentScoreIndex;
        private Vector2[] mScorePositions;
        private Vector2[] mScoreTargetPositions;
        private string[] mScoreStrings;

        public TShowResultState()
        {

        }

        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            TBaseGame baseGame = BaseGame;
            mSpriteBatch = new SpriteBatch(baseGame.GraphicsDevice);

            mFont = baseGame.ContentManager.Load<SpriteFont>("Arial");
            mBackgroundTexture = baseGame.ContentManager.Load<Texture2D>("Background/Bkgd_title");

            mInterfaceTexture = baseGame.Content.Load<Texture2D>("Texture//inGame_HD");
            
            mGridRenderer = new TGridRenderer(mSpriteBatch, baseGame.ContentManager, mInterfaceTexture);
            mViewport = baseGame.Viewport;
            
            // Order must match TState so that mUpdateFunctions[(int)mState] calls the right phase.
            mUpdateFunctions = new TUpdateFunction[] 
            { 
                BlendBackground, 
                ShowScores,
                BlendEnd,
            };

            // Loads the audio engine, wave bank and sound bank from the Content/Audio folder.
            TAudioManager.Init("Content//Audio//", "AltarOfGems.xgs", "Wave Bank.xwb", "Sound Bank.xsb");



            // Init paramters for blend background
            mCenter = new Vector2(mViewport.Width / 2, mViewport.Height / 2);
            mCurrentSize = Vector2.Zero;
            // With a 1280x720 viewport the target is 1024x576. Growing at 800 pixels per second on
            // each axis, the height finishes after 0.72 s and the width after 1.28 s.
            mTargetSize = new Vector2(mViewport.Width * 0.8f, mViewport.Height * 0.8f);


            // Init paramters for display scores
            mHighScoreLeftTop = new Vector2(mCenter.X - TRect.sRects[(int)TRect.TRectType.HighestScores].Width / 2, mCenter.Y - 300);

            mScorePositions = new Vector2[TSaveData.HighScoreData.Count];
            mScoreTargetPositions = new Vector2[TSaveData.HighScoreData.Count];
            mScoreStrings = new string[TSaveData.HighScoreData.Count];


            float top = mCenter.Y - 200f;
            Rectangle rect = TRect.sRects[(int)TRect.TRectType.Zero];

            // Every row starts 200 pixels below the bottom edge, at 200 pixels left of the centre.
            // Its target y steps by the margin plus the height of the zero digit. For example, a
            // 720-pixel viewport gives a first target of 160, and a digit 40 pixels tall spaces
            // rows 60 apart: 160, 220, 280 and so on.
            for (int index = 0; index < mScorePositions.Length; ++index)
            {
                mScorePositions[index].X = mCenter.X - 200;
                mScorePositions[index].Y = mViewport.Height + 200;

                mScoreTargetPositions[index].X = mScorePositions[index].X;
                mScoreTargetPositions[index].Y = top + (this.mMargin.Y + rect.Height) * index;
            }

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


            // Runs the current phase after the base update. A phase moves to the next by assigning
            // mState, and the change takes effect from the next frame.
            mUpdateFunctions[(int)mState](dt);
        }

        #region Draw

        public override void Draw(float dt)
        {
            base.Draw(dt);
        }

        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);


            mSpriteBatch.Begin();
            Rectangle rect = new Rectangle(0, 0, mViewport.Width, mViewport.Height);
            mSpriteBatch.Draw(mBackgroundTexture, rect, Color.White);
            DrawMenuBackgroundFrame();
            mSpriteBatch.Draw(mInterfaceTexture, mHighScoreLeftTop, TRect.sRects[(int)TRect.TRectType.HighestScores], Color.White);



            DrawScores();


            mSpriteBatch.End();

            mGuiManager.Draw(dt);
        }

        /// <summary>
        /// Draws the frame centred horizontally, with its top fixed at three margins (60 pixels)
        /// rather than centred vertically, so it grows sideways and downward. Corner pieces sit
        /// outside the inner rectangle at their source size. The top and bottom edges stretch to
        /// its width, and the left and right edges stretch to its height, using the top-left
        /// corner's width.
        /// </summary>
        private void DrawMenuBackgroundFrame()
        {
            Point center = new Point(mViewport.Width / 2, mViewport.Height / 2);

            Rectangle rect = new Rectangle(
                center.X - (int)mCurrentSize.X / 2,
                (int)mMargin.Y * 3,
                (int)mCurrentSize.X,
                (int)mCurrentSize.Y);

            mSpriteBatch.Draw(mInterfaceTexture, rect, TRect.sRects[(int)TRect.TRectType.FrameCenter], Color.White);

            Rectangle tRect = TRect.sRects[(int)TRect.TRectType.FrameLeftTop];
            Color color = Color.White;

            tRect.X = rect.X - tRect.Width;
            tRect.Y = rect.Y - tRect.Height;

            mSpriteBatch.Draw(mInterfaceTexture, tRect, TRect.sRects[(int)TRect.TRectType.FrameLeftTop], color);

            tRect.X = rect.Right;
            mSpriteBatch.Draw(mInterfaceTexture, tRect, TRect.sRects[(int)TRect.TRectType.FrameRightTop], color);

            tRect.Y = rect.Bottom;
            mSpriteBatch.Draw(mInterfaceTexture, tRect, TRect.sRects[(int)TRect.TRectType.FrameRightBottom], color);

            tRect.X = rect.X - tRect.Width;
            mSpriteBatch.Draw(mInterfaceTexture, tRect, TRect.sRects[(int)TRect.TRectType.FrameLeftBottom], color);

            color = Color.White;

            // tRect still has the top-left corner's height here, so the top and bottom strips
            // match the corner height.
            tRect = new Rectangle(rect.X, rect.Y - tRect.Height, rect.Width, tRect.Height);
            mSpriteBatch.Draw(mInterfaceTexture, tRect, TRect.sRects[(int)TRect.TRectType.FrameTop], color);
            tRect.Y = rect.Bottom;
            mSpriteBatch.Draw(mInterfaceTexture, tRect, TRect.sRects[(int)TRect.TRectType.FrameBottom], color);

            tRect = new Rectangle(rect.X - TRect.sRects[(int)TRect.TRectType.FrameLeftTop].Width, rect.Y, TRect.sRects[(int)TRect.TRectType.FrameLeftTop].Width, rect.Height);
            mSpriteBatch.Draw(mInterfaceTexture, tRect, TRect.sRects[(int)TRect.TRectType.FrameLeft], color);

            tRect.X = rect.Right;
            mSpriteBatch.Draw(mInterfaceTexture, tRect, TRect.sRects[(int)TRect.TRectType.FrameRight], color);
        }

        /// <summary>
        /// Draws every row each frame, including rows still below the screen: the rank
        /// right-aligned 25 pixels left of the row position, the name at the row position, and the
        /// score left-aligned from the screen centre. Scores are stored as double and truncated to
        /// long for the digit renderer.
        /// </summary>
        private void DrawScores()
        {
            for (int index = 0; index < mScorePositions.Length; ++index)
            {
                // Draw Rank
                this.mGridRenderer.DrawNumberRightAlign(index + 1,
                    mScorePositions[index] - new Vector2(25, 5));

                // Draw player name
                this.mSpriteBatch.DrawString(mFont, TSaveData.HighScoreData.PlayerNames[index],
                    new Vector2(mScorePositions[index].X, mScorePositions[index].Y - 10),
                    Color.White);

                // Draw Scores
                this.mGridRenderer.DrawNumberLeftAlign((long)TSaveData.HighScoreData.Scores[index],
                    new Vector2(mCenter.X, mScorePositions[index].Y - 7));
            }
        }

        #endregion

        #region InputSignal

        /// <summary>
        /// Counts A or B on any of the four gamepads, or Z or Enter while gamepad one is
        /// disconnected, so either gamepad button skips ahead or advances on this screen.
        /// </summary>
        private bool HasNextSignal()
        {
            TInputManager input = BaseGame.InputManager;

            for (int i = 0; i < 4; ++i)
            {
                if (input.HasButtonPressed((PlayerIndex)i, Buttons.A) ||
                    input.HasButtonPressed((PlayerIndex)i, Buttons.B))
                {
                    return true;
                }
            }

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

        #endregion

        #region State Function
        #region State BlendBackground

        private void BlendBackground(float dt)
        {
            // Both axes grow by the same amount per frame, so the shorter axis finishes first and
            // then holds at its clamped target.
            float blendSpeed = 800f * dt;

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

            if (HasNextSignal())
            {
                // A confirm press snaps the frame to full size, and the check below then switches
                // to ShowScores in the same call.
                mCurrentSize = mTargetSize;
            }
            

            if (mCurrentSize.X == mTargetSize.X &&
                mCurrentSize.Y == mTargetSize.Y)
            {
                mState = TState.ShowScores;
            }
        }
        #endregion

        #region State ShowScores

        private void ShowScores(float dt)
        {
            // Rows rise at 500 pixels per second. On a 720-pixel viewport, going from a start of
            // 920 to a target of 160 takes 1.52 s per row.
            float blendSpeed = 500f * dt;
            
            mScorePositions[mCurrentScoreIndex].Y -= blendSpeed;

            if (mScorePositions[mCurrentScoreIndex].Y <= mScoreTargetPositions[mCurrentScoreIndex].Y || 
                HasNextSignal())
            {
                // The row snaps to its target and the index advances either on arrival or on a
                // press, so each press finishes only the current row.
                mScorePositions[mCurrentScoreIndex].Y = mScoreTargetPositions[mCurrentScoreIndex].Y;

                ++mCurrentScoreIndex;
            }


            // After the last row, the index equals the row count and the sequence switches to
            // BlendEnd before ShowScores runs again.
            if (mCurrentScoreIndex >= mScorePositions.Length)
            {
                mState = TState.BlendEnd;
            }
        }
        #endregion
        #region State BlendEnd

        private void BlendEnd(float dt)
        {
            // Waits for a confirm press, then replaces this state with a new title state.
            if (HasNextSignal())
            {
                mGameStateManager.SetActiveGameState(new TTitleState());
            }
        }
        #endregion
        #endregion
    }
}
