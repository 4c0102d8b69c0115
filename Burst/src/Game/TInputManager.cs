using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Burst.Game
{
	/// <summary>
	/// Compares each frame's input with the one before it, so Update must run once per frame before
	/// any pressed or released query.
	/// </summary>
	public class TInputManager
	{
		TBaseGame mBaseGame; // a reference to our game
		KeyboardState mLastKeyboardState; // our last keyboard state - for processing key presses
		KeyboardState mCurrentKeyboardState = Keyboard.GetState(); // our current keyboard state
		GamePadState[] mPlayerCurrentState = new GamePadState[4]; // an array of current gamepads states - for managing up to 4 gamepads
		GamePadState[] mPlayerLastState = new GamePadState[4]; // an array of last gamepads states - for managing up to 4 gamepads

		public TInputManager()
		{
			mCurrentKeyboardState = Keyboard.GetState();

			for(int i = 0; i < 4; i++)
				mPlayerCurrentState[i] = GamePad.GetState((PlayerIndex)i);
		}

		public TInputManager(TBaseGame baseGame)
		{
			mCurrentKeyboardState = Keyboard.GetState();

			mBaseGame = baseGame;

			for(int i = 0; i < 4; i++)
				mPlayerCurrentState[i] = GamePad.GetState((PlayerIndex)i);
		}

		public void Update(float dt)
		{
			// update our keyboard states
			mLastKeyboardState = mCurrentKeyboardState;
			mCurrentKeyboardState = Keyboard.GetState();

			// update our gamepad states
			for(int i = 0; i < 4; i++)
			{
				// Shifting the current state into last before reading keeps exactly one frame
				// between them, so a held button reports pressed only once.
				mPlayerLastState[i] = mPlayerCurrentState[i];
				mPlayerCurrentState[i] = GamePad.GetState((PlayerIndex)i);
			}
		}

		#region Key functions

		public bool HasKeyPressed(Keys key)
		{
			// Key state only changes in Update, so this edge is true for one frame; before the
			// first Update the last state is empty and a key already held at startup reads as
			// pressed.
			return (mCurrentKeyboardState.IsKeyDown(key) && mLastKeyboardState.IsKeyUp(key));
		}

		public bool HasKeyRelease(Keys key)
		{
			return (mCurrentKeyboardState.IsKeyUp(key) && mLastKeyboardState.IsKeyDown(key));
		}

		#endregion

		#region Gamepad functions

		/// <summary>
		///  This function checks if the passed button has been pressed on Player1's gamepad
		/// </summary>
		public bool HasButtonPressed(Buttons button)
		{
			return HasButtonPressed(PlayerIndex.One, button);
		}

		/// <summary>
		///  This function checks if the passed button has been released on Player1's gamepad
		/// </summary>
		public bool HasButtonReleased(Buttons button)
		{
			return HasButtonReleased(PlayerIndex.One, button);
		}

		/// <summary>
		///  This function checks if the passed button has been pressed on the specified player's gamepad
		/// </summary>
		public bool HasButtonPressed(PlayerIndex playerIndex, Buttons button)
		{
			// The player index is used directly as the array slot, so only PlayerIndex values One
			// to Four fit the four slots.
			return (mPlayerCurrentState[(int)playerIndex].IsButtonDown(button) &&
				mPlayerLastState[(int)playerIndex].IsButtonUp(button));
		}

		/// <summary>
		///  This function checks if the passed button has been released on the specified player's gamepad
		/// </summary>
		public bool HasButtonReleased(PlayerIndex playerIndex, Buttons button)
		{
			return (mPlayerCurrentState[(int)playerIndex].IsButtonUp(button) &&
				mPlayerLastState[(int)playerIndex].IsButtonDown(button));
		}

		/// <summary>
		///  This function returns the count of all connected gamepads
		/// </summary>
		/// <returns> The count of connected gamepads </returns>
		public int GetConnectedGamePadCount()
		{
			// Counts from the states read in the last Update, not live hardware, so a pad plugged
			// in since then is not yet counted.
			int count = 0;

			for(int i = 0; i < 4; i++)
				if(mPlayerCurrentState[i].IsConnected)
					count++;

			return count;
		}

		#endregion

		#region Properties

		public TBaseGame BaseGame
		{
			get { return mBaseGame; }
		}

		public KeyboardState CurrentKeyboardState
		{
			get { return mCurrentKeyboardState; }
		}

		public KeyboardState LastKeyboardState
		{
			get { return mLastKeyboardState; }
		}

		/// <summary>
		/// Hands out the live array, so changes made through it alter what the pressed and released
		/// checks see.
		/// </summary>
		public GamePadState[] CurrentGamePadStates
		{
			get { return mPlayerCurrentState; }
		}

		#endregion
	}
}
