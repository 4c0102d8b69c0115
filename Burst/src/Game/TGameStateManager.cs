/*
 * Runs one game state at a time and switches to another through a fade-out then fade-in handshake.
 * SetActiveGameState either enters the first state at once, or it stores the new state as pending
 * and tells the active one to start exiting. Update fades the active state out each frame until it
 * reports the exit finished, then swaps in the pending state and starts its entry, then fades it
 * in until it reports entering done. Draw and DrawInterface forward to whichever state is active.
 */
using Burst.Scene;

namespace Burst.Game
{
    public class TGameStateManager
    {
        private TBaseGame mBaseGame;
        private TGameState mActiveGameState;
        /// <summary>
        /// Non-null only while a switch is under way; a second SetActiveGameState before the swap
        /// replaces it.
        /// </summary>
        private TGameState mPendingGameState;


        // ---------------------------
        public TGameStateManager(TBaseGame baseGame)
        {
            mBaseGame = baseGame;
        }

        // ---------------------------
        #region Public
        public void Update(float dt)
        {
            // Update reads mActiveGameState without a null check, so SetActiveGameState must run
            // before the first Update.
            if (mPendingGameState != null)
            {
                if (!mActiveGameState.IsEndExiting())
                {
                    mActiveGameState.FadeOut(dt);
                }
                else
                {
                    mActiveGameState.OnExit();
                    mActiveGameState = mPendingGameState;
                    mPendingGameState = null;
                    mActiveGameState.StartEnter();
                    mActiveGameState.OnEnter(this);
                }
            }
            else
            {
                if (!mActiveGameState.IsEndEntering())
                {
                    mActiveGameState.FadeIn(dt);
                }
            }

            // The active state keeps updating during both fades, so it keeps running under the
            // transition.
            mActiveGameState.Update(dt);
        }

        public void Draw(float dt)
        {
            if (mActiveGameState != null)
            {
                mActiveGameState.Draw(dt);
            }
        }

        public void DrawInterface(float dt)
        {
            if (mActiveGameState != null)
            {
                mActiveGameState.DrawInterface(dt);
            }
        }

        public void SetActiveGameState(TGameState gameState)
        {
            if (mActiveGameState != null)
            {
                mPendingGameState = gameState;
                mActiveGameState.StartExit();
            }
            else
            {
                mActiveGameState = gameState;
                mActiveGameState.StartEnter();
                mActiveGameState.OnEnter(this);
            }
        }

        #endregion

        #region Properties

        public TBaseGame BaseGame
        {
            get { return mBaseGame; }
        }

        public TGameState ActiveGameState
        {
            get { return mActiveGameState; }
        }


        #endregion

    }
}
