using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Burst;
using Burst.Game;
using Burst.Audio;
using Burst.GUI;

namespace ObneBex.Game
{
	/// <summary>
	/// Simple arcade mode.
	/// </summary>
	public class TArcadeState : TBattleState
	{
		#region Constructor

		/// <summary>
		/// Constructor for single player.
		/// </summary>
		/// <param name="playerIndex">Player Index of the player.</param>
		public TArcadeState( PlayerIndex playerIndex )
		{
			mNumberOfPlayer = 1;
			mPlayerIndices = new PlayerIndex[] { playerIndex };
		}

		/// <summary>
		/// Constructor for 2P.
		/// </summary>
		/// <param name="playerIndex">Player Index of the Player1.</param>
		/// <param name="playerIndex2">Player Index of the Player2.</param>
		public TArcadeState( PlayerIndex playerIndex, PlayerIndex playerIndex2 )
		{
			mNumberOfPlayer = 2;
			mPlayerIndices = new PlayerIndex[] { playerIndex, playerIndex2 };
		}

		/// <summary>
		/// Constructor for coninuing mode.
		/// </summary>
		/// <param name="level">Current level</param>
		/// <param name="player1Score">Player1's score.</param>
		/// <param name="playerIndex">Player Index of the Player1.</param>
		public TArcadeState( int level, double player1Score, PlayerIndex playerIndex )
		{
			mNumberOfPlayer = 1;
			mPlayerIndices = new PlayerIndex[] { playerIndex };
			mCurrentLevel = level;
			mPlayerStartScores[0] = player1Score;
		}

		/// <summary>
		/// Constructor for continuing mode.
		/// </summary>
		/// <param name="level">Current level</param>
		/// <param name="player1Score">Player1's score.</param>
		/// <param name="player2Score">Player2's score.</param>
		/// <param name="playerIndex">Player Index of the Player1.</param>
		/// <param name="playerIndex2">Player Index of the Player2.</param>
		public TArcadeState( int level, double player1Score, double player2Score, PlayerIndex playerIndex, PlayerIndex playerIndex2 )
		{
			mNumberOfPlayer = 2;
			mPlayerIndices = new PlayerIndex[] { playerIndex, playerIndex2 };
			mCurrentLevel = level;
			mPlayerStartScores[0] = player1Score;
			mPlayerStartScores[1] = player2Score;
		}

		#endregion
		/// <summary>
		/// Gets called when enter this game state.
		/// </summary>
		public override void OnEnter( TGameStateManager gameStateManager )
		{
			base.OnEnter( gameStateManager );

			// Result
			Viewport viewport = BaseGame.Viewport;
			float x = viewport.Width * 0.5f - 180;
			float y = viewport.Height * 0.5f - 150;
			float distanceY = 50;
			if( mNumberOfPlayer == 1 )
			{
				mResultMessages = new TResultMessage[]
				{
					new TResultMessage( new Vector2( x, y ),				TRect.TRectType.Combo ),
					new TResultMessage( new Vector2( x, y + distanceY ),	TRect.TRectType.Time ),
					new TResultMessage( new Vector2( x + 35, y + distanceY * 2 ),	TRect.TRectType.Score ),
					new TResultMessage( new Vector2( x, y + distanceY * 2 + 2 ),	TRect.TRectType.Player1 ),

					new TResultMessage( new Vector2( x + mGridRenderer.Bounds[(int)TRect.TRectType.Combo].Width, y ),				TRect.TRectType.Bonus ),
					new TResultMessage( new Vector2( x + mGridRenderer.Bounds[(int)TRect.TRectType.Time].Width, y + distanceY ),	TRect.TRectType.Bonus ),
				};
				mBonus = new float[3];
			}
			else
			{
				mResultMessages = new TResultMessage[]
				{
					new TResultMessage( new Vector2( x, y ),								TRect.TRectType.Combo ),
					new TResultMessage( new Vector2( x, y + distanceY  ),					TRect.TRectType.Time ),
					new TResultMessage( new Vector2( x + 35, y + distanceY * 2 ),			TRect.TRectType.Score ),
					new TResultMessage( new Vector2( x + 35, y + distanceY * 3 ),			TRect.TRectType.Score ),
					new TResultMessage( new Vector2( x, y + distanceY * 2 + 2 ),			TRect.TRectType.Player1 ),
					new TResultMessage( new Vector2( x, y + distanceY * 3 + 2 ),			TRect.TRectType.Player2 ),

					new TResultMessage( new Vector2( x + mGridRenderer.Bounds[(int)TRect.TRectType.Combo].Width, y ),				TRect.TRectType.Bonus ),
					new TResultMessage( new Vector2( x + mGridRenderer.Bounds[(int)TRect.TRectType.Time].Width, y + distanceY ),	TRect.TRectType.Bonus ),
				};
				mBonus = new float[4];
			}

			// Level
			mTimeRemain = new TimeSpan( 0, 8, 0 );
			Vector2 center = new Vector2( viewport.Width * 0.5f, viewport.Height * 0.25f );
			float timeCenterX = mGridRenderer.Bounds[(int)TRect.TRectType.Colon].Width / 2;
			float timeColonWidth = mGridRenderer.Bounds[(int)TRect.TRectType.Zero].Width;
			Rectangle timeRect = mGridRenderer.Bounds[(int)TRect.TRectType.Zero];
			Rectangle timeLabelRect = mGridRenderer.Bounds[(int)TRect.TRectType.Time];
			mTimeLeftTop = new Vector2[]
			{
				new Vector2( center.X - timeLabelRect.Width / 2, center.Y ),									// Time:
				new Vector2( center.X - timeCenterX - timeColonWidth + 5, center.Y + timeRect.Height ),		// 0
				new Vector2( center.X - timeCenterX, center.Y + timeRect.Height ),							// :
				new Vector2( center.X + 5, center.Y + timeRect.Height ),									// 0
				new Vector2( center.X + 25, center.Y + timeRect.Height )									// 0
			};
			Rectangle levelLabelRect = mGridRenderer.Bounds[(int)TRect.TRectType.Level];
			mLevelLeftTop = new Vector2[]
			{
				new Vector2( center.X - levelLabelRect.Width / 2, center.Y - levelLabelRect.Height - timeRect.Height ),
				new Vector2( center.X - timeRect.Width / 2, center.Y - timeRect.Height )
			};

			mDisplayEndStringLeftTop = new Vector2( center.X + 60, y + 200 );

			SetupGUI();
		}

		/// <summary>
		/// Gets called when exit this game state.
		/// </summary>
		public override void OnExit()
		{
			base.OnExit();
		}

		/// <summary>
		/// Update function.
		/// </summary>
		public override void Update( float dt )
		{
			base.Update( dt );

			// GameEnded
			if( mLastIsGameEnded != mIsGameEnded )
			{
				// Time is up.
				// Calculate Scores
				CalculateScores();
			}
			mLastIsGameEnded = mIsGameEnded;

			// GameOver
			if( mWorld.IsTeamLose[mPlayerControllers[0].Player.TeamID] )
			{
				if( mGuiManager.GUILayout == null )
				{
					mGuiManager.GUILayout = mRetryLayout;
				}
				if( !mIsGameExiting )
				{
					mGuiManager.Update( dt );
					ProcessGuiSound();
				}
			}

			// Keep two different controller.
			if( mIsChangingController && mPlayerIndices.Length > 1 )
			{
				TInputManager inputManager = BaseGame.InputManager;
				if( inputManager.GetConnectedGamePadCount() < 2 )
				{
					return;
				}
				if( mGuiManager.mHasLeftAction || mGuiManager.mHasRightAction )
				{
					// Player2's Index
					int index = (int)mPlayerIndices[1];

					if( mGuiManager.mHasLeftAction )
					{
						// Previous
						index--;
						if( index < 0 )
						{
							index += 4;
						}
						if( index == (int)mPlayerIndices[0] )
						{
							// Same as Player1.
							index--;
						}
						if( index < 0 )
						{
							index += 4;
						}
					}
					else if( mGuiManager.mHasRightAction )
					{
						// Next
						index++;
						if( index > 3 )
						{
							index -= 4;
						}
						if( index == (int)mPlayerIndices[0] )
						{
							// Same as Player1.
							index++;
						}
						if( index > 3 )
						{
							index -= 4;
						}
					}

					mPlayerIndices[1] = (PlayerIndex)index;

					// Change text.
					StringBuilder sb = new StringBuilder();
					sb.Append( "<< Player2 Controller: " );
					sb.Append( mPlayerIndices[1] );
					sb.Append( " >>" );
					mChangeControllerButton.ButtonText = sb.ToString();
				}
			}
		}

		/// <summary>
		/// Draw function.
		/// </summary>
		public override void Draw( float dt )
		{
			base.Draw( dt );
		}

		/// <summary>
		/// Draws the interface of the player to screen.
		/// </summary>
		/// <param name="dt">Delta time.</param>
		public override void DrawInterface( float dt )
		{
			// Interface.
			base.DrawInterface( dt );

			mSpriteBatch.Begin();

			// Level
			mGridRenderer.DrawMessage( TRect.TRectType.Level, mLevelLeftTop[0] );
			mGridRenderer.DrawSingleDigitNumber( mCurrentLevel + 1, mLevelLeftTop[1] );

			// Time
			mGridRenderer.DrawMessage( TRect.TRectType.Time, mTimeLeftTop[0] );
			mGridRenderer.DrawNumberRightAlign( mTimeRemain.Minutes, mTimeLeftTop[1] );
			mGridRenderer.DrawMessage( TRect.TRectType.Colon, mTimeLeftTop[2] );
			if( mTimeRemain.Seconds < 10 )
			{
				mGridRenderer.DrawNumberLeftAlign( 0, mTimeLeftTop[3] );
				mGridRenderer.DrawNumberLeftAlign( mTimeRemain.Seconds, mTimeLeftTop[4] );
			}
			else
			{
				mGridRenderer.DrawNumberLeftAlign( mTimeRemain.Seconds, mTimeLeftTop[3] );
			}

			// VS.
			Rectangle versus = mGridRenderer.Bounds[(int)TRect.TRectType.VS];
			mGridRenderer.DrawMessage( TRect.TRectType.VS, new Vector2( ( mViewport.Width - versus.Width ) / 2, ( mViewport.Height - versus.Height ) / 2 ) );

			mSpriteBatch.End();

			if( mIsGamePaused )
			{
				mGuiManager.Draw( dt );

				mSpriteBatch.Begin();
				DrawFocusButton();
				DrawInstruction();
				mSpriteBatch.End();
			}

			// Result
			if( mIsGameEnded && mCurrentCountDownTime <= 0.0f )
			{
				// GameOver
				if( mWorld.IsTeamLose[mPlayerControllers[0].Player.TeamID] )
				{
					mGuiManager.Draw( dt );

					mSpriteBatch.Begin();
					DrawFocusButton();
					mSpriteBatch.End();

					return;
				}


				switch( mResultState )
				{
					case TResultState.BlendBackground:
						BlendBackground( dt );
						break;
					case TResultState.FlyWords:
						BlendMessages( dt );
						break;
					case TResultState.ShowBonus:
						BlendBonusNumber( dt );
						break;
					case TResultState.DisplayEnd:
						DisplayEnd( dt );
						break;
				}
				DisplayResults( dt );
			}
		}

		/// <summary>
		/// Calculate scores.
		/// </summary>
		private void CalculateScores()
		{
			// Combo.
			int maxCombo = 0;
			for( int i = 0; i < mPlayerControllers.Count; i++ )
			{
				maxCombo = Math.Max( maxCombo, mPlayerControllers[i].Player.Grid.MaxComboCount );
			}
			mBonus[0] = maxCombo * 1000;

			// Time
			mBonus[1] = 0;
			if( mTimeRemain.TotalMinutes > 1 )
			{
				mBonus[1] = (float)mTimeRemain.TotalSeconds * 100;
			}

			// Player1
			mBonus[2] = (float)mPlayerControllers[0].Player.Score + mBonus[0] + mBonus[1];

			mResultMessages[2].mValue = (float)mPlayerControllers[0].Player.Score;

			// Player2
			if( mPlayerControllers.Count > 1 )
			{
				mBonus[3] = (float)mPlayerControllers[1].Player.Score + mBonus[0] + mBonus[1];
				mResultMessages[3].mValue = (float)mPlayerControllers[1].Player.Score;
			}
		}

		/// <summary>
		/// Draws results to the screen.
		/// </summary>
		/// <param name="dt">Delta time.</param>
		private void DisplayResults( float dt )
		{
			// Backgorund
			BaseGame.RenderManager.DrawQuad( -Vector2.One * mCurrentBackgroundRatio, Vector2.One * mCurrentBackgroundRatio, new Color( Color.Black, 0.8f ) );

			// Display Messages
			mSpriteBatch.Begin();

			if( (int)mResultState >= (int)TResultState.FlyWords )
			{
				// Draw all the messages.
				for( int i = 0; i < mResultMessages.Length; i++ )
				{
					mGridRenderer.DrawMessage( mResultMessages[i].mMessageType, mResultMessages[i].mCurrentPosition );
				}
			}

			if( (int)mResultState >= (int)TResultState.ShowBonus )
			{
				float rightAlign = ( 1 + mWordRatio ) * BaseGame.Viewport.Width * 0.5f;
				// Draw numbers Right-Align.
				for( int i = 0; i < mBonus.Length; i++ )
				{
					mGridRenderer.DrawNumberRightAlign( (long)mResultMessages[i].mValue, new Vector2( rightAlign, mResultMessages[i].mCurrentPosition.Y ) );
				}
			}

			if( mResultState == TResultState.DisplayEnd )
			{
				mDisplayEndTotalTime += dt;
				float brightness = (float)Math.Abs( Math.Sin( mDisplayEndTotalTime ) );
				mGridRenderer.DrawString( "Press A to Next Stage", mDisplayEndStringLeftTop, new Color( Color.White, brightness ) );
			}
			mSpriteBatch.End();
		}

		/// <summary>
		/// Blending background.
		/// </summary>
		private void BlendBackground( float dt )
		{
			mCurrentBackgroundRatio += dt;
			if( mCurrentBackgroundRatio > mBackgroundRatio || HasNextSignal() )
			{
				mCurrentBackgroundRatio = mBackgroundRatio;
				mResultState = TResultState.FlyWords;
			}
		}
		private float mBackgroundRatio = 0.7f;

		/// <summary>
		/// Blending Messages.
		/// </summary>
		private void BlendMessages( float dt )
		{
			// Fly words.
			float deltaY = 1000 * dt;
			bool isAllDone = true;
			for( int i = 0; i < mResultMessages.Length; i++ )
			{
				mResultMessages[i].mCurrentPosition.Y += deltaY;
				if( mResultMessages[i].mCurrentPosition.Y >= mResultMessages[i].mTargetPosition.Y )
				{
					mResultMessages[i].mCurrentPosition.Y = mResultMessages[i].mTargetPosition.Y;
				}
				else
				{
					isAllDone = false;
				}
			}
			if( isAllDone )
			{
				mResultState = TResultState.ShowBonus;
			}

			if( HasNextSignal() )
			{
				for( int i = 0; i < mResultMessages.Length; i++ )
				{
					mResultMessages[i].mCurrentPosition.Y = mResultMessages[i].mTargetPosition.Y;
				}
				mResultState = TResultState.ShowBonus;
			}
		}

		/// <summary>
		/// Blending Bonus number.
		/// </summary>
		/// <param name="dt"></param>
		private void BlendBonusNumber( float dt )
		{
			// Fly words.
			float delta = 1000 * dt;
			bool isAllDone = true;
			for( int i = 0; i < mBonus.Length; i++ )
			{
				mResultMessages[i].mValue += delta;
				if( mResultMessages[i].mValue >= mBonus[i] )
				{
					mResultMessages[i].mValue = mBonus[i];
				}
				else
				{
					isAllDone = false;
				}
			}
			if( isAllDone )
			{
				mResultState = TResultState.DisplayEnd;
			}
			else
			{
				TAudioManager.PlayCue2D( "Se_15" );
			}

			if( HasNextSignal() )
			{
				for( int i = 0; i < mBonus.Length; i++ )
				{
					mResultMessages[i].mValue = mBonus[i];
				}
				mResultState = TResultState.DisplayEnd;
			}
		}

		/// <summary>
		/// Display end.
		/// </summary>
		/// <param name="dt"></param>
		private void DisplayEnd( float dt )
		{
			// Wait to press the A key.
			if( !mIsGameExiting && HasNextSignal() )
			{
				ToNextStage();
			}
		}

		/// <summary>
		/// Test if get next signal.
		/// </summary>
		/// <returns></returns>
		private bool HasNextSignal()
		{
			TInputManager inputManager = BaseGame.InputManager;
			for( int i = 0; i <= (int)PlayerIndex.Four; i++ )
			{
				if( inputManager.HasButtonPressed( (PlayerIndex)i, Buttons.A ) )
					return true;
			}
#if WINDOWS
			// Use keyboard to input.
			if( !inputManager.CurrentGamePadStates[0].IsConnected )
			{
				if( inputManager.HasKeyPressed( Keys.Z ) || inputManager.HasKeyPressed( Keys.Enter ) )
				{
					return true;
				}
			}
#endif

			return false;
		}

		/// <summary>
		/// Go to next stage.
		/// </summary>
		private void ToNextStage()
		{
			if( mCurrentLevel < sMaxLevel - 1 )
			{
				double bonus = mBonus[0] + mBonus[1];
				if( mPlayerControllers.Count > 1 )
				{
					// 2P
					mGameStateManager.SetActiveGameState( new TArcadeState( mCurrentLevel + 1, mPlayerControllers[0].Player.Score + bonus, mPlayerControllers[1].Player.Score + bonus, mPlayerIndices[0], mPlayerIndices[1] ) );
				}
				else
				{
					// 1P
					mGameStateManager.SetActiveGameState( new TArcadeState( mCurrentLevel + 1, mPlayerControllers[0].Player.Score + bonus, mPlayerIndices[0] ) );
				}
			}
			else
			{
				bool isHighScore = false;

				THighScoreData data = THighScoreData.LoadHighScores( BaseGame.StorageDeviceManager.Device, sHighScoreFileName );

				double maxScore = 0;
				for( int i = 0; i < mPlayerControllers.Count; i++ )
				{
					maxScore = Math.Max( maxScore, mPlayerControllers[i].Player.Score );
				}
				maxScore += mBonus[0] + mBonus[1];

				// Check if in high score.
				for( int i = 0; i < data.Count; i++ )
				{
					if( maxScore > data.Scores[i] )
					{
						isHighScore = true;
						break;
					}
				}
				
				if( isHighScore )
				{
					// High score
					mGameStateManager.SetActiveGameState( new TEnterNameState( maxScore ) );
				}
				else
				{
					// Game Over
					mGameStateManager.SetActiveGameState( new TShowResultState() );
				}
			}
		}

		#region Setup Players

		/// <summary>
		/// Setup Players.
		/// </summary>
		protected override void SetupPlayers()
		{
			TBaseGame bg = BaseGame;
			TPlayer p;
			// Player1
			p = new TPlayer();
			p.SetSeed( mRandom.Next() );
			mWorld.AddPlayer( p, 0 );
			mPlayerControllers.Add( new TPlayerController( p, bg.InputManager, (int)mPlayerIndices[0] ) );

			p.InitScore( mPlayerStartScores[0] );

			if( mNumberOfPlayer > 1 )
			{
				// 2P
				p = new TPlayer();
				p.SetSeed( mRandom.Next() );
				p.Role = TPlayer.TRole.Player2;
				mWorld.AddPlayer( p, 0 );
				mPlayerControllers.Add( new TPlayerController( p, bg.InputManager, (int)mPlayerIndices[1] ) );

				p.InitScore( mPlayerStartScores[1] );
			}

			// Function table.
			mSetupPlayerFunctions = new SetupFunction[]
			{
				SetupLevel1,
				SetupLevel2,
				SetupLevel3,
				SetupLevel4,
				SetupLevel5,
				SetupLevel6,
				SetupLevel7,
				SetupLevel8
			};

			// Create Opponents.
			mSetupPlayerFunctions[mCurrentLevel]();
		}

		/// <summary>
		/// Setup GUIs
		/// </summary>
		private void SetupGUI()
		{
			Point center = new Point(
				mViewport.Width / 2,
				mViewport.Height / 2 );

			// For Retry
			mRetryLayout = new TGUILayout( mGuiManager );
			{
				int offset = 10;
				Point layoutSize = new Point( 340, 40 );
				Rectangle focusRect = TRect.sRects[(int)TRect.TRectType.RightArrow];
				Rectangle topRect = TRect.sRects[(int)TRect.TRectType.Retry];
				Rectangle yesRect = TRect.sRects[(int)TRect.TRectType.Yes];
				Rectangle noRect = TRect.sRects[(int)TRect.TRectType.No];

				Point layoutLeftTop = new Point( center.X - layoutSize.X / 2, center.Y - layoutSize.Y - offset - topRect.Height );
				mRetryLayout.AddBackgroundImage( new TBackgroundImage( 
					mGuiManager.GetButtonBounds( "Black" )[0],
					new Rectangle( layoutLeftTop.X - offset - focusRect.Width, layoutLeftTop.Y - offset, layoutSize.X + offset * 2 + focusRect.Width * 2, layoutSize.Y * 2 + topRect.Height + offset * 4 ),
						new Color( Color.Black, 0.8f )
					) );
				// GameOver
				mRetryLayout.AddBackgroundImage( new TBackgroundImage( topRect, new Rectangle( center.X - topRect.Width / 2, layoutLeftTop.Y, topRect.Width, topRect.Height ) ) );

				layoutLeftTop.Y += topRect.Height + offset;


				// Retry
				TButtonGroup buttonGroup = new TButtonGroup();

				TButton yesButton = new TButton( mGuiManager, "Yes",
					new Rectangle( center.X - yesRect.Width / 2, layoutLeftTop.Y, yesRect.Width, yesRect.Height ) );
				buttonGroup.AddButton( yesButton );

				yesButton.PressEvent += new TButton.TButtonPressEvent( Retry );

				layoutLeftTop.Y += yesRect.Height + offset;

				{
					// No
					TButton noButton = new TButton( mGuiManager, "No",
						new Rectangle( center.X - noRect.Width / 2, layoutLeftTop.Y, noRect.Width, noRect.Height ) );
					buttonGroup.AddButton( noButton );

					noButton.PressEvent += new TButton.TButtonPressEvent( ReturnToTitle );
				}

				mRetryLayout.AddButtonGroup( buttonGroup );
			}

			if( mNumberOfPlayer == 2 )
			{
				// 2P
				// Controller button.
				// For restart
				Rectangle focusRect = TRect.sRects[(int)TRect.TRectType.RightArrow];

				int offset = 10;
				Point layoutSize = new Point( 390, 40 );

				Point layoutLeftTop = new Point( center.X - layoutSize.X / 2, center.Y - layoutSize.Y * 2 - offset );
				{
					// Re-create background image.
					int index = 0;
					mPauseLayout.RemoveBackgroundImage( index );
					mPauseLayout.AddBackgroundImage( new TBackgroundImage(
						mGuiManager.GetButtonBounds( "Black" )[0],
						new Rectangle( layoutLeftTop.X - offset - focusRect.Width, layoutLeftTop.Y - offset, layoutSize.X + offset * 2 + focusRect.Width * 2, layoutSize.Y * 2 * 2 + offset * 5 ),
						new Color( Color.Black, 0.8f )
						) );
				}

				// In order to get the ButtonBounds.
				int lastButtonIndex = mPauseLayout.ButtonGroups[0].ButtonCount - 1; // Restart button.
				TButton restartButton = mPauseLayout.ButtonGroups[0].Buttons[lastButtonIndex];

				StringBuilder sb = new StringBuilder();
				sb.Append( "Player2 Controller: " );
				sb.Append( mPlayerIndices[1] );
				TButton controllerButton = new TButton( mGuiManager, "Black", 
					restartButton.DestRect, 1, sb.ToString() );
				mPauseLayout.ButtonGroups[0].AddButton( 2, controllerButton );

				controllerButton.PressEvent += new TButton.TButtonPressEvent( ChangeControllerButton );
				mChangeControllerButton = controllerButton;

				// Set restart button a little lower.
				Rectangle rect = restartButton.DestRect;
				rect.Y += ( layoutSize.Y + offset );
				restartButton.DestRect = rect;
			}
		}

		/// <summary>
		/// Draws focus button
		/// </summary>
		private void DrawFocusButton()
		{
			if( mGuiManager.GUILayout != null && mGuiManager.GUILayout.IsVisible )
			{
				TButton focusButton = mGuiManager.GUILayout.CurrentFocusButton;
				Rectangle focusRect = focusButton.DestRect;
				Rectangle srcRect = TRect.sRects[(int)TRect.TRectType.RightArrow];
				int top = focusRect.Y + focusRect.Height / 2 - srcRect.Height / 2;
				mSpriteBatch.Draw( mInterfaceTexture, new Vector2( focusRect.X - srcRect.Width, top ), srcRect, Color.White );

				mSpriteBatch.Draw( mInterfaceTexture, new Vector2( focusRect.X + focusRect.Width, top ), TRect.sRects[(int)TRect.TRectType.LeftArrow], Color.White );
			}
		}

		/// <summary>
		/// Exit to thit title screen.
		/// </summary>
		/// <param name="button"></param>
		/// <param name="playerIndex"></param>
		private void ReturnToTitle( TButton button, PlayerIndex playerIndex )
		{
			mGameStateManager.SetActiveGameState( new TTitleState() );
		}

		/// <summary>
		/// Restart the game.
		/// </summary>
		/// <param name="button"></param>
		/// <param name="playerIndex"></param>
		private void Retry( TButton button, PlayerIndex playerIndex )
		{
			if( mNumberOfPlayer == 1 )
			{
				mGameStateManager.SetActiveGameState( new TArcadeState( mCurrentLevel, mPlayerStartScores[0], mPlayerIndices[0] ) );
			}
			else
			{
				mGameStateManager.SetActiveGameState( new TArcadeState( mCurrentLevel, mPlayerStartScores[0], mPlayerStartScores[1], mPlayerIndices[0], mPlayerIndices[1] ) );
			}
		}

		/// <summary>
		/// Change controller to play game.
		/// </summary>
		/// <param name="button"></param>
		/// <param name="playerIndex"></param>
		private void ChangeControllerButton( TButton button, PlayerIndex playerIndex )
		{
			if( mIsChangingController )
			{
				// Change back.
				button.IsPressed = false;
				mGuiManager.mIsDisableVerticalFocusMove = false;

				if( mPlayerControllers.Count > 1 )
				{
					mPlayerControllers[1].GamePadIndex = (int)mPlayerIndices[1];
				}

				// Restore the text.
				mChangeControllerButton.ButtonText = mChangeControllerButton.ButtonText.Substring( 3, mChangeControllerButton.ButtonText.Length - 6 );
			}
			else
			{
				button.IsPressed = true;
				mGuiManager.mIsDisableVerticalFocusMove = true;

				// Change text.
				StringBuilder sb = new StringBuilder();
				sb.Append( "<< " );
				sb.Append( mChangeControllerButton.ButtonText );
				sb.Append( " >>" );
				mChangeControllerButton.ButtonText = sb.ToString();
			}
			mIsChangingController = !mIsChangingController;
		}

		/// <summary>
		/// Setup level 1.
		/// </summary>
		private void SetupLevel1()
		{
			TPlayer p;
			// Com
			p = new TPlayer( 0 );
			p.SetSeed( mRandom.Next() );
			p.Role = TPlayer.TRole.Com;
			mWorld.AddPlayer( p, 1 );

			mAIControllers.Add( new TAIController( p ) );
		}

		/// <summary>
		/// Setup level 2.
		/// </summary>
		private void SetupLevel2()
		{
			TPlayer p;
			// Com1
			p = new TPlayer( 0 );
			p.SetSeed(mRandom.Next());
			p.Role = TPlayer.TRole.Com;
			mWorld.AddPlayer( p, 1 );

			mAIControllers.Add( new TAIController( p ) );

			// Com2
			p = new TPlayer( 1 );
			p.Role = TPlayer.TRole.Com;
			p.SetSeed(mRandom.Next());
			mWorld.AddPlayer( p, 1 );

			mAIControllers.Add( new TAIController( p ) );
		}

		/// <summary>
		/// Setup level 3.
		/// </summary>
		private void SetupLevel3()
		{
			TPlayer p;

			// Com
			p = new TPlayer( 0 );
			p.SetSeed( mRandom.Next() );
			p.Role = TPlayer.TRole.Com;
			mWorld.AddPlayer( p, 1 );

			TAIController ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Normal;
		}

		/// <summary>
		/// Setup level 4.
		/// </summary>
		private void SetupLevel4()
		{
			TPlayer p;

			// Com1
			p = new TPlayer( 0 );
			p.SetSeed( mRandom.Next() );
			p.Role = TPlayer.TRole.Com;
			mWorld.AddPlayer( p, 1 );

			TAIController ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Normal;

			// Com2
			p = new TPlayer( 1 );
			p.Role = TPlayer.TRole.Com;
			p.SetSeed( mRandom.Next() );
			mWorld.AddPlayer( p, 1 );

			ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Easy;
		}

		/// <summary>
		/// Setup level 5.
		/// </summary>
		private void SetupLevel5()
		{
			TPlayer p;
			TAIController ai;

			// Com1
			p = new TPlayer( 0 );
			p.SetSeed( mRandom.Next() );
			p.Role = TPlayer.TRole.Com;
			mWorld.AddPlayer( p, 1 );

			ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Normal;

			// Com2
			p = new TPlayer( 1 );
			p.Role = TPlayer.TRole.Com;
			p.SetSeed( mRandom.Next() );
			mWorld.AddPlayer( p, 1 );

			ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Normal;
		}

		/// <summary>
		/// Setup level 6.
		/// </summary>
		private void SetupLevel6()
		{
			TPlayer p;
			TAIController ai;
			// Com1
			p = new TPlayer( 0 );
			p.SetSeed( mRandom.Next() );
			p.Role = TPlayer.TRole.Com;
			mWorld.AddPlayer( p, 1 );

			ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Hard;
		}

		/// <summary>
		/// Setup level 7.
		/// </summary>
		private void SetupLevel7()
		{
			TPlayer p;
			TAIController ai;
			// Com1
			p = new TPlayer( 0 );
			p.SetSeed( mRandom.Next() );
			p.Role = TPlayer.TRole.Com;
			mWorld.AddPlayer( p, 1 );

			ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Hard;

			// Com2
			p = new TPlayer( 1 );
			p.Role = TPlayer.TRole.Com;
			p.SetSeed( mRandom.Next() );
			mWorld.AddPlayer( p, 1 );

			ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Normal;
		}

		/// <summary>
		/// Setup level 8.
		/// </summary>
		private void SetupLevel8()
		{
			TPlayer p;
			TAIController ai;

			// Com1
			p = new TPlayer( 0 );
			p.SetSeed( mRandom.Next() );
			p.Role = TPlayer.TRole.Com;
			mWorld.AddPlayer( p, 1 );

			ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Hard;

			// Com2
			p = new TPlayer( 1 );
			p.Role = TPlayer.TRole.Com;
			p.SetSeed( mRandom.Next() );
			mWorld.AddPlayer( p, 1 );

			ai = new TAIController( p );
			mAIControllers.Add( ai );
			ai.Level = TAIController.TLevel.Hard;
		}
		#endregion
		public delegate void SetupFunction();

		#region Member Variables
		private static int sMaxLevel = 8;

		private int mNumberOfPlayer;

		private int mCurrentLevel;

		private SetupFunction[] mSetupPlayerFunctions;

		public static string sHighScoreFileName = "hs.sav";
		public static string sTitleName = "AltarOfGems";
		private double[] mPlayerStartScores = new double[2];

		public enum TResultState
		{
			BlendBackground,
			FlyWords,
			ShowBonus,
			DisplayEnd,
		}
		private TResultState mResultState;
		private float mCurrentBackgroundRatio;
		private float mWordRatio = 0.5f;

		private TResultMessage[] mResultMessages;

		private float[] mBonus;

		private bool mLastIsGameEnded;

		private Vector2[] mTimeLeftTop;

		private Vector2[] mLevelLeftTop;

		private float mDisplayEndTotalTime;
		private Vector2 mDisplayEndStringLeftTop;

		private struct TResultMessage
		{
			public TResultMessage( Vector2 targetPosition, TRect.TRectType messageType )
			{
				mTargetPosition = targetPosition;
				mCurrentPosition = Vector2.Zero;
				mCurrentPosition.X = targetPosition.X;
				mCurrentPosition.Y = -200.0f;
				mMessageType = messageType;
				mValue = 0;
			}
			public Vector2 mTargetPosition;
			public Vector2 mCurrentPosition;

			public TRect.TRectType mMessageType;
			public float mValue;
		}

		// GUI
		TGUILayout mRetryLayout;
		bool mIsChangingController;
		TButton mChangeControllerButton;
		#endregion
	}
}
