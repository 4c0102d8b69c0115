/*
 * Runs the title screen: it draws a background, a title banner and arrows beside the focused menu
 * button, and routes button presses to other game states. OnEnter loads content, starts audio and
 * builds the layouts in SetupGUI, which reads the viewport that OnEnter stores first. Picking
 * Arcade calls EnterSubTitle, which hides the main menu and sets a pending layout. Update then
 * grows a frame toward a target size each tick and installs the pending layout once the size is
 * reached. A cancel action while in the sub-menu switches straight back to the main menu layout.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Burst.Audio;
using Burst.Game;
using Burst.GUI;

#endregion

namespace ObneBex.Game
{
	/// <summary>
	/// Game state for the title screen; the GUI manager it drives comes from the base state and is
	/// created anew in SetupGUI.
	/// </summary>
	public class TTitleState : TGameState
	{
		private SpriteBatch mSpriteBatch;
		private Texture2D mBackgroundTexture;
		private Texture2D mInterfaceTexture;
		private SpriteFont mFont;

		//Title
		private Viewport mViewport;
		/// <summary>
		/// Top-left of the title image, horizontally centred and placed 20 pixels below the
		/// banner's top edge.
		/// </summary>
		private Vector2 mTitleLeftTop;
		/// <summary>
		/// Full-width strip behind the title, a third of the way down from the top of the screen.
		/// </summary>
		private Rectangle mTitleBackgroundDest;
		
		// Menu and GUI
		private TGUILayout mMainMenuLayout;
		private TGUILayout mArcadeModeLayout;
		private TGUILayout mVersusModeLayout;
		/// <summary>
		/// Kept so StartArcade can enable or disable it from the number of connected gamepads.
		/// </summary>
		private TButton mCooperateButton;

		// Focus button transition
		private bool mIsInSubTitle;
		private Vector2 mTargetSize;
		private Vector2 mCurrentSize;
		/// <summary>
		/// Non-null only while the frame is growing; Update uses this to block GUI input and sound
		/// until BlendMenuBackgroundFrame installs the layout.
		/// </summary>
		private TGUILayout mPendingLayout;
		
		public TTitleState()
		{
		}
		
		public override void OnEnter(TGameStateManager gameStateManager)
		{
			base.OnEnter(gameStateManager);			
			
			TBaseGame baseGame = BaseGame;
			mSpriteBatch = new SpriteBatch(baseGame.GraphicsDevice);
			mFont = baseGame.ContentManager.Load<SpriteFont>("Arial");
			mBackgroundTexture = baseGame.ContentManager.Load<Texture2D>(@"Background/Bkgd_title");
			// The interface texture is the sprite sheet that every TRect source rectangle in this
			// class cuts from.
			mInterfaceTexture = baseGame.Content.Load<Texture2D>(@"Texture//inGame_HD");

			// Title
			mViewport = baseGame.Viewport;
			Vector2 center = new Vector2(mViewport.Width / 2, mViewport.Height / 2);
			// With a 1280x720 viewport, center is (640, 360), so the Y coordinate is 360 - 240.01
			// + 20, about 140.
			mTitleLeftTop = new Vector2(center.X - TRect.sRects[(int)TRect.TRectType.Title].Width / 2, 
				                        center.Y - center.Y * 0.6667f + 20);
			mTitleBackgroundDest = new Rectangle(0,
				                                 (int)(center.Y - center.Y * 0.6667f), 
												 mViewport.Width, TRect.sRects[(int)TRect.TRectType.TitleBackground].Height);

			TAudioManager.Init("Content//Audio//", "AltarOfGems.xgs", "Wave Bank.xwb", "Sound Bank.xsb");			
			baseGame.PlayMusic("Audio//Bgm_1");
			
			// Must come after mViewport is set, because button positions are computed from it.
			SetupGUI ();

			mIsGameStarted = true;
		}
		
		public override void OnExit()
		{
			base.OnExit ();
			mSpriteBatch.Dispose();
		}
		
		// Update the state
		public override void Update(float dt)
		{			
			// GUI input and its sounds are skipped while a pending layout exists, so the menu
			// cannot be used during the frame animation.
			if (mIsGameExiting == false && mPendingLayout == null) {
				mGuiManager.Update (dt);
				ProcessGuiSound ();
			}
			// Cancel from the sub-menu drops any transition still in progress and shows the main
			// menu layout again.
			if (mGuiManager.mHasCancelAction && mIsInSubTitle) {
				mIsInSubTitle = false;
				mGuiManager.GUILayout = mMainMenuLayout;
				mPendingLayout = null;
			}
			if (mPendingLayout != null) {
				BlendMenuBackgroundFrame (dt);
			}
			// Retried every frame until the save data reports it has loaded: with no storage
			// device the player is prompted, otherwise the high-score file is loaded from the
			// device.
			if (TSaveData.HasLoaded == false) {
				var dm = BaseGame.StorageDeviceManager;
				if (dm.Device == null) {
					dm.PromptForDevice ();
				} else {
					TSaveData.Load (dm.Device, TArcadeState.sHighScoreFileName);
				}
			}
		}
				
		// Draw the scene to the render buffer
		public override void Draw(float dt)
		{
			base.Draw (dt);
		}
		
		// Draw user interface
		public override void DrawInterface(float dt)
		{
			base.DrawInterface (dt);
			
			// Title, frame and focus arrows are drawn in one batch before the GUI manager draws,
			// so the buttons end up on top of them.
			mSpriteBatch.Begin ();
			DrawTitle ();
			if (mIsInSubTitle == true) {
				DrawMenuBackgroundFrame ();
			}
			DrawFocusButton ();
			mSpriteBatch.End ();
			
			mGuiManager.Draw (dt);
		}

		/// <summary>
		/// Builds the main menu and the arcade sub-menu and registers each button's source
		/// rectangle with the GUI manager by button name.
		/// </summary>
		private void SetupGUI()
		{
			mGuiManager = new TGUIManager(BaseGame);
			mGuiManager.LoadFont("Arial");
			mGuiManager.AddSkin("Texture/inGame_HD");
			
			mGuiManager.AddButtonBound("Arcade", new Rectangle[] {TRect.sRects[(int)TRect.TRectType.Arcade]});
			mGuiManager.AddButtonBound("Versus", new Rectangle[]{TRect.sRects[(int)TRect.TRectType.Versus]});
			mGuiManager.AddButtonBound("Adventure", new Rectangle[]{TRect.sRects[(int)TRect.TRectType.Adventure]});
			mGuiManager.AddButtonBound("Record", new Rectangle[]{TRect.sRects[(int)TRect.TRectType.HighestScores]});
			mGuiManager.AddButtonBound("Exit", new Rectangle[]{TRect.sRects[(int)TRect.TRectType.Exit]});
			mGuiManager.AddButtonBound("Single", new Rectangle[]{TRect.sRects[(int)TRect.TRectType.Single]});
			mGuiManager.AddButtonBound ("Cooperate", new Rectangle[]{TRect.sRects [(int)TRect.TRectType.Cooperate]});
			mGuiManager.AddButtonBound ("Black", new Rectangle[]{TRect.sRects [(int)TRect.TRectType.Cooperate]});
			
			// Main menu
			TButtonGroup mainMenuGroup = new TButtonGroup();
			mainMenuGroup.ButtonDirection = TButtonDirection.Vertical;
			Rectangle menuTextRect = TRect.sRects[(int)TRect.TRectType.Arcade];
			Rectangle buttonRect = new Rectangle(mViewport.Width / 2 - menuTextRect.Width / 2, 
				                                 mViewport.Height / 2, 
												 menuTextRect.Width, menuTextRect.Height);
			// Vertical gap in pixels added between consecutive main-menu buttons.
			int distance = 1;
			TButton newButton = new TButton(mGuiManager, "Arcade", buttonRect);
			mainMenuGroup.AddButton(newButton);
			newButton.PressEvent += StartArcade;

			menuTextRect = TRect.sRects[(int)TRect.TRectType.Versus];
			buttonRect = new Rectangle(mViewport.Width / 2 - menuTextRect.Width / 2, buttonRect.Y,
				                       menuTextRect.Width, menuTextRect.Height);
			// Each button's Y is the previous Y plus this button's own height plus the gap; with a
			// 720-high screen and a 40-pixel Versus image, Versus sits at 360 + 41 = 401.
			buttonRect.Y += menuTextRect.Height + distance;
			newButton = new TButton(mGuiManager, "Versus", buttonRect);
			mainMenuGroup.AddButton(newButton);
			newButton.PressEvent += StartVersus;

			menuTextRect = TRect.sRects [(int)TRect.TRectType.Adventure];
			buttonRect = new Rectangle(mViewport.Width / 2 - menuTextRect.Width / 2, buttonRect.Y,
													  menuTextRect.Width, menuTextRect.Height);
			buttonRect.Y += menuTextRect.Height + distance;
			newButton = new TButton(mGuiManager, "Adventure", buttonRect);
			mainMenuGroup.AddButton(newButton);
			newButton.PressEvent += ToAdventureMap;

			menuTextRect = TRect.sRects[(int)TRect.TRectType.HighestScores];
			buttonRect = new Rectangle(mViewport.Width / 2 - menuTextRect.Width / 2, buttonRect.Y,
											 menuTextRect.Width, menuTextRect.Height);
			buttonRect.Y += menuTextRect.Height + distance;
			newButton = new TButton(mGuiManager, "Record", buttonRect);
			mainMenuGroup.AddButton(newButton);
			newButton.PressEvent += ToRecordState;
			
			menuTextRect = TRect.sRects[(int)TRect.TRectType.Exit];
			buttonRect = new Rectangle(mViewport.Width / 2 - menuTextRect.Width / 2, buttonRect.Y,
											 menuTextRect.Width, menuTextRect.Height);
			buttonRect.Y += menuTextRect.Height + distance;
			newButton = new TButton(mGuiManager, "Exit", buttonRect);
			mainMenuGroup.AddButton (newButton);
			newButton.PressEvent += this.Exit;

			// Set the main menu layout
			mMainMenuLayout = new TGUILayout(mGuiManager);
			mMainMenuLayout.AddButtonGroup(mainMenuGroup);

			// The main menu is the layout shown first.
			mGuiManager.GUILayout = mMainMenuLayout;

			// Arcade button
			Point center = new Point(mViewport.Width / 2, mViewport.Height / 2);			
			Rectangle textRect = TRect.sRects [(int)TRect.TRectType.Single];
			mainMenuGroup = new TButtonGroup ();
			newButton = new TButton (mGuiManager, "Single",
				new Rectangle (center.X - textRect.Width / 2, center.Y,
					textRect.Width, textRect.Height));
			mainMenuGroup.AddButton (newButton);
			newButton.PressEvent += StartSingleArcade;			
			textRect = TRect.sRects [(int)TRect.TRectType.Cooperate];
			// Cooperate sits 80 pixels below Single, which is at the vertical centre of the
			// screen.
			newButton = new TButton (mGuiManager, "Cooperate",
				new Rectangle (center.X - textRect.Width / 2, center.Y + 80,
					textRect.Width, textRect.Height));
			mainMenuGroup.AddButton (newButton);
			newButton.PressEvent += StartCooperateArcade;
			mCooperateButton = newButton;
			mArcadeModeLayout = new TGUILayout (mGuiManager);
			mArcadeModeLayout.AddButtonGroup (mainMenuGroup);
			
			// Versus Button
			mVersusModeLayout = new TGUILayout (mGuiManager);			
		}
		
		private void DrawTitle()
		{
			mSpriteBatch.Draw (mBackgroundTexture,
				new Rectangle (0, 0, mViewport.Width, mViewport.Height),
				Color.White);
			mSpriteBatch.Draw (mInterfaceTexture, mTitleBackgroundDest,
				TRect.sRects [(int)TRect.TRectType.TitleBackground], Color.White);
			mSpriteBatch.Draw (mInterfaceTexture, mTitleLeftTop,
				TRect.sRects [(int)TRect.TRectType.Title], Color.White);
		}
		
		/// <summary>
		/// Draws arrow images just left and right of the focused button, centred on it vertically;
		/// for a button at Y 360 with height 40 and a 20-high arrow, the arrows are drawn at Y 370.
		/// </summary>
		private void DrawFocusButton()
		{
			if (mGuiManager.GUILayout != null &&
				mGuiManager.GUILayout.IsVisible == true) {
				TButton focusButton = mGuiManager.GUILayout.CurrentFocusButton;
				Rectangle dest = focusButton.DestRect;
				Rectangle source = TRect.sRects [(int)TRect.TRectType.RightArrow];
				int y = dest.Y + dest.Height / 2 - source.Height / 2;
				mSpriteBatch.Draw (mInterfaceTexture,
					new Vector2 (dest.X - source.Width, y),
					source, Color.White);
				mSpriteBatch.Draw (mInterfaceTexture, new Vector2 (dest.X + dest.Width, y),
					TRect.sRects [(int)TRect.TRectType.LeftArrow],
					Color.White);
			}
		}
		
		/// <summary>
		/// Grows both frame dimensions by 500 pixels per second and clamps them to the target. At
		/// 60 fps (8.33 px per frame) a 320x180 target finishes Y after 22 frames and X after 39.
		/// Only then is the pending layout installed.
		/// </summary>
		private void BlendMenuBackgroundFrame(float dt)
		{
			float blendRate = 500 * dt;
			if (mCurrentSize.X < mTargetSize.X) {
				mCurrentSize.X += blendRate;
				mCurrentSize.X = Math.Min (mCurrentSize.X, mTargetSize.X);
			}
			if (mCurrentSize.Y < mTargetSize.Y) {
				mCurrentSize.Y += blendRate;
				mCurrentSize.Y = Math.Min (mCurrentSize.Y, mTargetSize.Y);
			}
			if (mCurrentSize.X == mTargetSize.X && mCurrentSize.Y == mTargetSize.Y) {
				mGuiManager.GUILayout = mPendingLayout;
				mPendingLayout = null;
			}
		}
		
		private void DrawMenuBackgroundFrame()
		{
			// The frame's interior is horizontally centred and its top edge sits at the vertical
			// centre of the screen.
			Point origin = new Point(mViewport.Width / 2, mViewport.Height / 2);
			Rectangle centerAreaRect = new Rectangle (origin.X - (int)mCurrentSize.X / 2, origin.Y,
				(int)mCurrentSize.X, 
				(int)mCurrentSize.Y);
			
			// Center background
			mSpriteBatch.Draw (mInterfaceTexture, centerAreaRect,
				TRect.sRects[(int)TRect.TRectType.FrameCenter], Color.White);
  
			// Corners
			Rectangle sourceRect = TRect.sRects [(int)TRect.TRectType.FrameLeftTop];
			// One rectangle is reused for all four corners and moves around the interior. It keeps
			// the left-top corner's size and ends up in the left-bottom position, which the side
			// pieces below then use for their thickness.
			Color color = Color.White;
			sourceRect.X = centerAreaRect.X - sourceRect.Width;
			sourceRect.Y = centerAreaRect.Y - sourceRect.Height;
			mSpriteBatch.Draw (mInterfaceTexture, sourceRect,
				TRect.sRects [(int)TRect.TRectType.FrameLeftTop],
				color);
			sourceRect.X = centerAreaRect.Right;
			mSpriteBatch.Draw (mInterfaceTexture, sourceRect,
				TRect.sRects [(int)TRect.TRectType.FrameRightTop],
				color);
			sourceRect.Y = centerAreaRect.Bottom;
			mSpriteBatch.Draw (mInterfaceTexture, sourceRect,
				TRect.sRects [(int)TRect.TRectType.FrameRightBottom],
				color);
			sourceRect.X = centerAreaRect.X - sourceRect.Width;
			mSpriteBatch.Draw (mInterfaceTexture, sourceRect,
				TRect.sRects [(int)TRect.TRectType.FrameLeftBottom],
				color);

			// Sides 
			color = Color.White;
			Rectangle topSide = new Rectangle (centerAreaRect.X, centerAreaRect.Y - sourceRect.Height,
				centerAreaRect.Width, 
				sourceRect.Height);
			mSpriteBatch.Draw (mInterfaceTexture, topSide,
				TRect.sRects [(int)TRect.TRectType.FrameTop],
				color);
			topSide.Y = centerAreaRect.Bottom;
			mSpriteBatch.Draw (mInterfaceTexture, topSide,
				TRect.sRects [(int)TRect.TRectType.FrameBottom],
				color);
			Rectangle side = new Rectangle (centerAreaRect.X - sourceRect.Width,
				centerAreaRect.Y,
				sourceRect.Width, 
				centerAreaRect.Height);
			mSpriteBatch.Draw (mInterfaceTexture, side,
				TRect.sRects [(int)TRect.TRectType.FrameLeft],
				color);
			side.X = centerAreaRect.Right;
			mSpriteBatch.Draw (mInterfaceTexture, side,
				TRect.sRects [(int)TRect.TRectType.FrameRight],
				color);
		}
		
		/// <summary>
		/// Starts the sub-menu transition: the current layout is hidden, so DrawFocusButton draws
		/// no arrows, and the frame restarts from zero size.
		/// </summary>
		private void EnterSubTitle(TGUILayout pendingLayout, Vector2 targetSize)
		{
			mIsInSubTitle = true;
			mPendingLayout = pendingLayout;
			mGuiManager.GUILayout.IsVisible = false;
			mCurrentSize = Vector2.Zero;
			mTargetSize = targetSize;
		}
		
		/// <summary>
		/// Plays one cue each for a focus move and a cancel, and on confirm picks between two cues
		/// according to whether the focused button is enabled, so presses on a disabled button
		/// sound different.
		/// </summary>
		private void ProcessGuiSound()
		{
			bool hadFocus = mGuiManager.HasMoveFocus ();
			if (hadFocus == true) {
				TAudioManager.PlayCue2D ("Se_10");
			}
			if (mGuiManager.mHasCancelAction == true) {
				TAudioManager.PlayCue2D ("Se_12");
			}
			if (mGuiManager.mHasConfirmAction == true &&
				mGuiManager.GUILayout != null) {
				if (mGuiManager.GUILayout.CurrentFocusButton.IsEnabled == true)
					TAudioManager.PlayCue2D ("Se_11");
				else
					TAudioManager.PlayCue2D ("Se_14");
			}
		}
		
		/// <summary>
		/// The arcade sub-menu frame targets a quarter of the viewport in each dimension, for
		/// example 320x180 on 1280x720.
		/// </summary>
		private void StartArcade (TButton button, PlayerIndex playerIndex)
		{
			EnterSubTitle (mArcadeModeLayout,
				new Vector2 (mViewport.Width * 0.25f, mViewport.Height * 0.25f));
			TInputManager inputManager = BaseGame.InputManager;
			int connected = 0;
			// Checks the four gamepad slots, indices 0 to 3; Cooperate is enabled only when at
			// least two are connected.
			for (int i = 0; i <= (int)PlayerIndex.Four; ++i) {
				if (inputManager.CurrentGamePadStates [i].IsConnected)
					connected++;
			}
			if (connected > 1) {
				mCooperateButton.IsEnabled = true;
			} else {
				mCooperateButton.IsEnabled = false;
			}
		}

		private void StartSingleArcade (TButton button, PlayerIndex playerIndex)
		{
			mGameStateManager.SetActiveGameState (
				new TArcadeState (playerIndex));
		}

		private void StartCooperateArcade (TButton button, PlayerIndex playerIndex)
		{
			// Pairs the pressing player with the next player index, except for player Four, who is
			// paired with Three.
			if (playerIndex < PlayerIndex.Four) {
				mGameStateManager.SetActiveGameState (
					new TArcadeState (playerIndex, playerIndex + 1));
			}else{
				mGameStateManager.SetActiveGameState (
					new TArcadeState (playerIndex, playerIndex - 1));
			}
		}

		private void StartVersus (TButton button, PlayerIndex playerIndex)
		{
			mGameStateManager.SetActiveGameState (new TVersusSetupState ());
		}	
		
		private void ToVersusSetup (TButton button, PlayerIndex playerIndex)
		{
			// The button's UserIndex is used as the number of players passed to the versus setup
			// state.
			int playerCount = button.UserIndex;
			mGameStateManager.SetActiveGameState (new TVersusSetupState (playerCount));
		}
		
		private void ToAdventureMap (TButton button, PlayerIndex playerIndex)
		{
			mGameStateManager.SetActiveGameState (new TAdvMapState ());
		}
		
		private void ToRecordState (TButton button, PlayerIndex playerIndex)
		{
			mGameStateManager.SetActiveGameState (new TShowResultState ());
		}
		
		private void Exit(TButton button, PlayerIndex playerIndex)
		{
			BaseGame.Exit ();
		}
	}
}
