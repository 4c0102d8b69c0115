/*
 * Maps one player's gamepad, or for the first two slots the keyboard, onto the falling gem group's
 * movement and rotation flags and onto the player's seal and target actions, once per frame.
 * Update picks the source: if the pad at the stored slot is connected, only the pad is read and
 * the keyboard is skipped. Held inputs are rewritten every frame, while rotation, sealing and
 * target changes fire only on a fresh press reported by the input manager. Target cycling steps
 * through the target's team list and wraps between slots 0 and 1.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Burst.Game;
using Microsoft.Xna.Framework;

namespace ObneBex.Game
{
    public class TPlayerController
    {
        TPlayer mPlayer;
        TInputManager mInputManager;
        /// <summary>
        /// The slot picks the pad state and, cast to PlayerIndex, the button presses; it also
        /// decides keyboard access.
        /// </summary>
        int mIndex;

        public TPlayerController(TPlayer player, TInputManager inputManager, int index)
        {
            mPlayer = player;
            mInputManager = inputManager;
            mIndex = index;
        }

        public void Update(float dt)
        {
            // Dead players get no input, and the gem group keeps whatever flags were last written
            // to it.
            if (mPlayer.IsDead)
                return;

            GamePadState gps = mInputManager.CurrentGamePadStates[mIndex];
            if (mInputManager.CurrentGamePadStates[mIndex].IsConnected)
            {
                this.ProcessGamePad(ref gps);
                return;
            }
            
            //Only P1 and P2 can use keyboard.
            if (mIndex == 0 || mIndex == 1)
                this.ProcessKeyboard();
        }

        void ProcessKeyboard()
        {
            KeyboardState kbs = mInputManager.CurrentKeyboardState; 

            // Held keys are assigned every frame, so releasing a key clears its flag.
            mPlayer.Grid.FallingGemGroup.IsMovingLeft = kbs.IsKeyDown(Keys.Left);
            mPlayer.Grid.FallingGemGroup.IsMovingRight = kbs.IsKeyDown(Keys.Right);
            mPlayer.Grid.FallingGemGroup.IsFastFalling = kbs.IsKeyDown(Keys.Down);

            // Rotation flags are only ever set to true, on the frame the key goes down; this class
            // never clears them.
            if (mInputManager.HasKeyPressed(Keys.Z))
                mPlayer.Grid.FallingGemGroup.IsRotateCW = true;

            if (mInputManager.HasKeyPressed(Keys.X))
                mPlayer.Grid.FallingGemGroup.IsRotateCCW = true;

            if (mInputManager.HasKeyPressed(Keys.Q))
                mPlayer.SealTarget();

            if (mInputManager.HasKeyPressed(Keys.W))
                mPlayer.DeSeal();

            // Cycling needs a current target, because the new index comes from its Index and the
            // list comes from its team.
            if (mPlayer.TargetPlayer != null)
            {
                if (mInputManager.HasKeyPressed(Keys.A))
                    ChangeTarget(mPlayer.TargetPlayer.Index - 1);

                if (mInputManager.HasKeyPressed(Keys.S))
                    ChangeTarget(mPlayer.TargetPlayer.Index + 1);
            }
        }

        void ProcessGamePad(ref GamePadState gamePadState)
        {
            mPlayer.Grid.FallingGemGroup.IsMovingLeft = gamePadState.DPad.Left == ButtonState.Pressed;
            mPlayer.Grid.FallingGemGroup.IsMovingRight = gamePadState.DPad.Right == ButtonState.Pressed;
            mPlayer.Grid.FallingGemGroup.IsFastFalling = gamePadState.DPad.Down == ButtonState.Pressed;

            // Stick movement past 0.4 adds to the D-pad result: it can turn a movement flag on but
            // never off.
            float analogThreshold = 0.4f;

            // Left wins and the right check is skipped, so X = -0.6 sets left only and X = 0.5
            // sets right only.
            if (gamePadState.ThumbSticks.Left.X < -analogThreshold)
                mPlayer.Grid.FallingGemGroup.IsMovingLeft = true;
            else if (gamePadState.ThumbSticks.Left.X > analogThreshold)
                mPlayer.Grid.FallingGemGroup.IsMovingRight = true;

            // Negative Y is the stick pulled down, which starts fast falling; pushing it up does
            // nothing.
            if (gamePadState.ThumbSticks.Left.Y < -analogThreshold)
                mPlayer.Grid.FallingGemGroup.IsFastFalling = true;

            if (mInputManager.HasButtonPressed((PlayerIndex)mIndex, Buttons.A))
                mPlayer.Grid.FallingGemGroup.IsRotateCW = true;

            if (mInputManager.HasButtonPressed((PlayerIndex)mIndex, Buttons.B))
                mPlayer.Grid.FallingGemGroup.IsRotateCCW = true;

            if (mInputManager.HasButtonPressed((PlayerIndex)mIndex, Buttons.X))
                mPlayer.SealTarget();

            if (mInputManager.HasButtonPressed((PlayerIndex)mIndex, Buttons.Y))
                mPlayer.DeSeal();

            if (mPlayer.TargetPlayer != null)
            {
                if (mInputManager.HasButtonPressed((PlayerIndex)mIndex, Buttons.LeftShoulder))
                    ChangeTarget(mPlayer.TargetPlayer.Index - 1);

                if (mInputManager.HasButtonPressed((PlayerIndex)mIndex, Buttons.RightShoulder))
                    ChangeTarget(mPlayer.TargetPlayer.Index + 1);
            }
        }

        void ChangeTarget(int index)
        {
            // With one player or none on the target's team there is nothing to switch to.
            if (mPlayer.World.GetPlayers(mPlayer.TargetPlayer.TeamID).Count <= 1)
                return;

            // Wraps across two slots only: from target Index 1, +1 gives 2, which becomes 0; from
            // Index 0, -1 gives -1, which becomes 1.
            if (index >= 2)
                index = 0;
            else if (index < 0)
                index = 1;

            // The team list is fetched again with the same team ID and indexed with the wrapped
            // value.
            mPlayer.SetTargetPlayer(mPlayer.World.GetPlayers(mPlayer.TargetPlayer.TeamID)[index]);
        }

        public TPlayer Player
        {
            get { return mPlayer; }
        }

        /// <summary>
        /// The slot can be changed after construction, and the next Update reads the new slot.
        /// </summary>
        public int GamePadIndex
        {
            get { return mIndex; }
            set { mIndex = value; }
        }

    }
}
