using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Burst.GUI;

namespace Burst.Game
{
    /// <summary>
    /// Base of every screen. The state manager switches states by fading the old one out to black,
    /// then fading the new one in; the black cover is drawn in PostDraw over everything else.
    /// </summary>
    public class TGameState
    {
        /// <summary>
        /// Seconds a fade in or a fade out takes.
        /// </summary>
        public static float sFadeTime = 0.5f;

        protected TGameStateManager mGameStateManager;
        protected TGUIManager mGuiManager;
        protected bool mIsGameStarted;
        protected bool mIsGameExiting;
        protected bool mIsGamePaused;

        // 1 is fully covered in black, 0 is fully shown.
        private float mFadeAlpha = 1.0f;

        public TGameState()
        {
        }

        public virtual void OnEnter(TGameStateManager gameStateManager)
        {
            mGameStateManager = gameStateManager;
            mGuiManager = new TGUIManager(BaseGame);
        }

        public virtual void OnExit()
        {
        }

        /// <summary>
        /// Updates the GUI; screens that update their GUI themselves do not call this.
        /// </summary>
        public virtual void Update(float dt)
        {
            if (mGuiManager != null)
                mGuiManager.Update(dt);
        }

        public virtual void Draw(float dt)
        {
        }

        public virtual void DrawInterface(float dt)
        {
        }

        /// <summary>
        /// Draws the fade cover, every frame, after the interface.
        /// </summary>
        public virtual void PostDraw(float dt)
        {
            if (mFadeAlpha > 0)
                BaseGame.RenderManager.DrawQuad(-Vector2.One, Vector2.One, new Color(Color.Black, mFadeAlpha));
        }

        public virtual bool NeedUpdateWorld()
        {
            return mIsGameStarted && !mIsGamePaused;
        }

        public void StartEnter()
        {
            mIsGameExiting = false;
            mFadeAlpha = 1.0f;
        }

        public void StartExit()
        {
            mIsGameExiting = true;
        }

        public void FadeIn(float dt)
        {
            mFadeAlpha = MathHelper.Max(0.0f, mFadeAlpha - dt / sFadeTime);
        }

        public void FadeOut(float dt)
        {
            mFadeAlpha = MathHelper.Min(1.0f, mFadeAlpha + dt / sFadeTime);
        }

        public bool IsEndEntering()
        {
            return mFadeAlpha <= 0.0f;
        }

        public bool IsEndExiting()
        {
            return mIsGameExiting && mFadeAlpha >= 1.0f;
        }

        public bool IsGameStarted
        {
            get { return mIsGameStarted; }
        }

        public TBaseGame BaseGame
        {
            get { return mGameStateManager.BaseGame; }
        }
    }
}
