/*
 * Runs each update of a gem grid: a controlled group of gems falls until it settles, loose gems
 * then drop into their columns, and connected sets of same-type gems are found and removed. Update
 * picks one phase per call in a fixed priority: the controlled group, then loose gems, then, once
 * mIsUpdating is clear, matching, elimination and the start of the next group. Cells that land are
 * recorded in mJustAddedPoints, which CheckCombination turns into lists in mCombinations with a
 * flood fill that alternates between horizontal and vertical walks. EliminateCombinations consumes
 * and clears those lists, lowers each column's mMaxGemHeight and hands the gems above the removed
 * cells to the free-fall lists. The combo count rises on each matching pass that finds a set and
 * is reset only while a controlled group is in play.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Burst.Audio;
namespace ObneBex.Game
{
	/// <summary>
	/// Grid fields such as mColumns, mFreeFallingGems and mFallingGemGroup are inherited from
	/// TGrid; this class adds the phase logic and the set search.
	/// </summary>
	public class TGemGrid : TGrid
	{
		// Constructor
		public TGemGrid() : base() {}
		public TGemGrid(Point leftBottom) : base(leftBottom) {}
	
		/// <summary>
		/// Runs base.Update first and then only one of three branches, so matching never runs while
		/// the controlled group or any loose gem is still moving.
		/// </summary>
		public override void Update( float dt )
		{
			base.Update( dt );

			if ( mFallingGemGroup.IsValid )
			{
				// Because the count restarts while a group is falling, a chain counts only the
				// matching passes between one drop and the next.
				mComboCount = 0;

				mFallingGemGroup.UpdateMovement( dt );
				UpdateFallingGemGroup( dt );
			}
			else if ( mHasFreeFallingGems )
			{
				UpdateFreeFallingGems( dt );
			}
			else if ( !mIsUpdating )
			{
				// Fills mCombinations from the cells that landed since the last pass; lists
				// shorter than sMinNumberToEliminate are kept too, which is why the loop below
				// filters by size.
				CheckCombination();
				
				bool flagCombinationExists = false;
				for ( int i = 0; i < mCombinations.Count; i++ )
				{
					if ( mCombinations[ i ].Count >= sMinNumberToEliminate )
					{
						flagCombinationExists = true;
						break;
					}
				}

				// The count rises once per pass however many sets qualify; the message and cue
				// only appear from the second qualifying pass before the next drop, e.g. combo 2.
				if ( flagCombinationExists )
				{
					IncrementComboCount();
					
					if ( mComboCount > 1 )
					{
						mPlayer.Messenger.AddComboMessage( new Vector2( mLeftBottom.X + mBounds.Width / 5, mMiddleTop.Y ), mComboCount );
						
						TAudioManager.PlayCue2D( "Se_6" );
					}
				}

				// Called even when nothing qualifies, because it also empties mCombinations so
				// undersized lists do not carry over.
				EliminateCombinations();

				// EliminateCombinations sets mIsUpdating and may fill the free-fall lists, so a
				// new group starts only on a pass where nothing was removed.
				if ( !mIsUpdating && !mHasFreeFallingGems )
				{
					StartNextFalling();
				}
			}
		}

		/// <summary>
		/// 落下中のジュエルグループを更新する
		/// </summary>
		void UpdateFallingGemGroup( float dt )
		{
			// Set once any gem is added to the grid; at the end it breaks the whole group up into
			// loose gems.
			bool flagFix = false;

			//-----------------------------------
			// Formatting the GemGroup.
			//-----------------------------------

			for ( int i = 0; i < TGemGroup.sMaxGemCount; i++ )
			{
				// The slots are reordered in a second group so the controlled group's own Gems
				// array keeps its order.
				mSortedFallingGemGroup.Gems[ i ] = mFallingGemGroup.Gems[ i ];
			}

			// A group whose Gems[2] is None has only two gems, so a single swap orders them. The
			// sort also has to put higher gems first, because numAboveInColumn counts only the gems
			// placed before the current one.
			if ( mSortedFallingGemGroup.Gems[ 2 ].GemType == TGemType.None )
			{
				// Sorting so that higher gem comes first.
				if ( mSortedFallingGemGroup.Gems[ 0 ].mBlendedPosition.Y < mSortedFallingGemGroup.Gems[ 1 ].mBlendedPosition.Y )
				{
					TGem temp = mSortedFallingGemGroup.Gems[ 0 ];
					mSortedFallingGemGroup.Gems[ 0 ] = mSortedFallingGemGroup.Gems[ 1 ];
					mSortedFallingGemGroup.Gems[ 1 ] = temp;
				}
			}
			else
			{
				// Sorting so that higher gem comes first.
				int firstIndex = 0;
				// Moves the largest mBlendedPosition.Y into slot 0, and the swap below orders
				// slots 1 and 2, giving a full descending order. Example: Y values 10, 30, 20
				// become 30, 10, 20, then 30, 20, 10.
				float topHeight = mSortedFallingGemGroup.Gems[ firstIndex ].mBlendedPosition.Y;
				for ( int i = 1; i < TGemGroup.sMaxGemCount; i++ )
				{
					if ( mSortedFallingGemGroup.Gems[ i ].mBlendedPosition.Y > topHeight )
					{
						firstIndex = i;
						topHeight = mSortedFallingGemGroup.Gems[ i ].mBlendedPosition.Y;
					}
				}
				if ( firstIndex != 0 )
				{
					TGem temp = mSortedFallingGemGroup.Gems[ 0 ];
					mSortedFallingGemGroup.Gems[ 0 ] = mSortedFallingGemGroup.Gems[ firstIndex ];
					mSortedFallingGemGroup.Gems[ firstIndex ] = temp;
				}
				if ( mSortedFallingGemGroup.Gems[ 1 ].mBlendedPosition.Y < mSortedFallingGemGroup.Gems[ 2 ].mBlendedPosition.Y )
				{
					TGem temp = mSortedFallingGemGroup.Gems[ 1 ];
					mSortedFallingGemGroup.Gems[ 1 ] = mSortedFallingGemGroup.Gems[ 2 ];
					mSortedFallingGemGroup.Gems[ 2 ] = temp;
				}
			}

			
			for ( int i = 0; i < TGemGroup.sMaxGemCount; i++ )
			{
				TGem gem = mSortedFallingGemGroup.Gems[ i ];

				if ( gem.GemType == TGemType.None ) continue;

				//-----------------------------------
				// 移動先の候補を算出する.
				//-----------------------------------

				int numAboveInColumn = 0;
				for ( int j = 0; j < i; j++ )
				{
					if ( mSortedFallingGemGroup.Gems[ j ].mPoint.X == gem.mPoint.X )
					{
						numAboveInColumn++;
					}
				}

				// The landing row is the first free row above both the sealed level and the
				// column's stack. numAboveInColumn lifts each gem by one row for every higher gem already
				// sorted into the same column. Example: with mSealedLevel 2 and mMaxGemHeight 5,
				// the top gem targets row 5 and the one below it targets row 6.
				int maxHeight = Math.Max( mSealedLevel + 1, mColumns[ gem.mPoint.X ].mMaxGemHeight );
				Point targetPoint = new Point( gem.mPoint.X, maxHeight + numAboveInColumn );

				// A target past the top row is not stored, so TargetPoints[i] keeps whatever value
				// it held from an earlier call.
				if ( targetPoint.Y >= mRowCount ) continue;

				mSortedFallingGemGroup.TargetPoints[ i ] = targetPoint;
			}

			// If any gem is within one unit of its target position, every gem not yet there is
			// held still this call, so the group stays together while that gem waits to be fixed.
			bool fixFallingGems = false;
			for ( int i = 0; i < TGemGroup.sMaxGemCount; i++ )
			{
				TGem gem = mSortedFallingGemGroup.Gems[ i ];

				if ( gem.GemType == TGemType.None ) continue;

				Point targetPoint = mSortedFallingGemGroup.TargetPoints[ i ];
				Vector2 targetPosition = GetPositionFromGridCoordinates( ref targetPoint );

				if ( gem.mBlendedPosition.Y >= targetPosition.Y - 1 )
				{
					fixFallingGems = true;
					break;
				}
			}

			for ( int i = 0; i < TGemGroup.sMaxGemCount; i++ )
			{
				TGem gem = mSortedFallingGemGroup.Gems[ i ];

				if ( gem.GemType == TGemType.None ) continue;

				Point targetPoint = mSortedFallingGemGroup.TargetPoints[ i ];
				Vector2 targetPosition = GetPositionFromGridCoordinates( ref targetPoint );

				if ( gem.mBlendedPosition.Y >= targetPosition.Y - 1 )
				{
					//-----------------------------------
					// Fixing the gem.
					//-----------------------------------

					mSortedFallingGemGroup.FixTimeCounts[ i ] += dt;
					
					// A gem is fixed after its accumulated dt reaches sFixTimeCount, or at once
					// when fast falling; the row check re-reads the column so only a gem aimed at
					// the column's current landing row is added.
					if ( mSortedFallingGemGroup.FixTimeCounts[ i ] >= sFixTimeCount || mFallingGemGroup.IsFastFalling )
					{
						int maxHeight = Math.Max( mSealedLevel + 1, mColumns[ mSortedFallingGemGroup.TargetPoints[ i ].X ].mMaxGemHeight );
						if ( mSortedFallingGemGroup.TargetPoints[ i ].Y == maxHeight )
						{
							mJustAddedPoints.Add( gem.mPoint );

							AddGem( mSortedFallingGemGroup.Gems[ i ] );
							
							flagFix = true;
						}
					}
				}
				else
				{
					if ( fixFallingGems )
					{
						continue;
					}

					//---------------------------------------
					// Continuing falling.
					//---------------------------------------

					mSortedFallingGemGroup.FixTimeCounts[ i ] = 0;
					
					// Example: with fast fall on and control allowed, the step is six times
					// mGemVelocity.Y * dt.
					float velocity = mGemVelocity.Y * dt;

					if ( mFallingGemGroup.IsFastFalling && mFallingGemGroup.CanControl )
					{
						velocity *= 6f;
					}

					mSortedFallingGemGroup.Gems[ i ].mBlendedPosition.Y += velocity;
					
					// Clamping keeps a large dt from carrying the gem past its target position.
					if ( mSortedFallingGemGroup.Gems[ i ].mBlendedPosition.Y > targetPosition.Y )
					{
						mSortedFallingGemGroup.Gems[ i ].mBlendedPosition.Y = targetPosition.Y;
					}

					mSortedFallingGemGroup.Gems[ i ].mPoint.Y = GetCoordinatesFromPosition( ref mSortedFallingGemGroup.Gems[ i ].mBlendedPosition ).Y;

					int maxHeight1 = Math.Max( mSealedLevel + 1, mColumns[ mSortedFallingGemGroup.Gems[ i ].mPoint.X ].mMaxGemHeight );
					// A position that maps below the landing row lifts the gem back to that row
					// and re-derives its position, so it never sinks into the stack.
					if ( mSortedFallingGemGroup.Gems[ i ].mPoint.Y < maxHeight1 )
					{
						mSortedFallingGemGroup.Gems[ i ].mPoint.Y = maxHeight1;
						mSortedFallingGemGroup.Gems[ i ].mBlendedPosition.Y = GetPositionFromGridCoordinates( ref mSortedFallingGemGroup.Gems[ i ].mPoint ).Y;
					}
				}
			}

			// When slots 0 and 1 of the controlled group report the same cell, slot 0 is moved to
			// slot 1's cell plus its mOffsetFromCenter so they stop sharing a cell.
			if ( mFallingGemGroup.Gems[ 0 ].mPoint.X == mFallingGemGroup.Gems[ 1 ].mPoint.X && 
				 mFallingGemGroup.Gems[ 0 ].mPoint.Y == mFallingGemGroup.Gems[ 1 ].mPoint.Y )
			{
				mFallingGemGroup.Gems[ 0 ].mPoint.X = mFallingGemGroup.Gems[ 1 ].mPoint.X + mFallingGemGroup.Gems[ 0 ].mOffsetFromCenter.X;
				mFallingGemGroup.Gems[ 0 ].mPoint.Y = mFallingGemGroup.Gems[ 1 ].mPoint.Y + mFallingGemGroup.Gems[ 0 ].mOffsetFromCenter.Y;
			}
			
			if ( flagFix )
			{
				for ( int i = 0; i < TGemGroup.sMaxGemCount; i++ )
				{
					if ( mSortedFallingGemGroup.Gems[ i ].GemType == TGemType.None ) continue;

					// Every entry whose type is not None is copied into its column's free-fall
					// list and blanked, so the rest land through UpdateFreeFallingGems rather than
					// as a group.
					AddFreeFallingGem( mSortedFallingGemGroup.Gems[ i ].mPoint.X, new TGem( mSortedFallingGemGroup.Gems[ i ] ));

					mSortedFallingGemGroup.Gems[ i ].GemType = TGemType.None;
				}

				mFallingGemGroup.IsValid = false;
			}
		}

		/// <summary>
		/// 落下中のジュエルを更新する
		/// </summary>
		void UpdateFreeFallingGems( float dt )
		{
			// Set again for any column that still had entries at the start of its scan, so it
			// stays true for one call after the last gem lands; Update moves on only after a call
			// finds every list empty.
			mHasFreeFallingGems = false;

			for ( int x = 0; x < mColumnCount; x++ )
			{
				int count = mFreeFallingGems[ x ].Count;

				if ( count > 0 )
				{
					mHasFreeFallingGems = true;
					
					// オブジェクトの数だけ繰り返す		
					int j = 0;
					while ( j < mFreeFallingGems[ x ].Count )
					{
						// Entry j lands at the landing row plus j, so gems stack in list order:
						// height 3 gives rows 3, 4, 5 for entries 0, 1, 2. Height is read on every
						// pass, so after AddGem and RemoveAt the next entry, now at index 0, is
						// measured against the column's current mMaxGemHeight.
						int height = Math.Max( mSealedLevel + 1, mColumns[ x ].mMaxGemHeight );
						int newHeight = height + j;
						
						if ( mFreeFallingGems[ x ][ j ].mPoint.Y <= newHeight )
						{
							// Only the front entry is placed; a later entry that has reached its
							// row waits until the ones before it are gone.
							if ( j == 0 )
							{
								//------------------------------------------------------------------------------------------
								// 落下中のジュエルが上昇平面に達したので、落下中のジュエルから通常のジュエルに戻し、
								// フィールド上にセットする処理を実行する。
								//------------------------------------------------------------------------------------------

								if ( newHeight >= mValidRowCount )
								{
									// A gem that would land at or above mValidRowCount ends the
									// call at once, leaving columns not yet scanned untouched.
									ManaOverflow();
									return;
								}

								mFreeFallingGems[ x ][ j ].mPoint.Y = newHeight;

								AddGem( mFreeFallingGems[ x ][ j ] );

								mFreeFallingGems[ x ].RemoveAt( j );
							}
							else
							{
								//----------------------------------------------------
								// まだ上昇平面に到達していない場合
								//----------------------------------------------------
								
								j++;
							}
						}
						else
						{
							//----------------------------------------------------
							// 落下の計算
							//----------------------------------------------------
							
							mFreeFallingGems[ x ][ j ].mBlendedPosition.Y += mFreeFallingVelocity * dt;
							mFreeFallingGems[ x ][ j ].mPoint.Y = GetCoordinatesFromPosition( ref mFreeFallingGems[ x ][ j ].mBlendedPosition ).Y;

							j++;
						}
					}
				}
			}
		}

		/// <summary>
		/// コンボをチェックする.
		/// </summary>
		void CheckCombination()
		{
			// マッチング処理.
			for ( int i = 0; i < mJustAddedPoints.Count; i++ )
			{
				// 既にcombinationがあるかチェック.
				bool flagAlreadyMarked = false;
				// Skips cells already collected by an earlier flood fill in this pass, so one
				// connected set gives one list.
				for ( int j = 0; j < mCombinations.Count; j++ )
				{
					if ( mCombinations[ j ].Contains( mJustAddedPoints[ i ] ) )
					{
						flagAlreadyMarked = true;
						break;
					}
				}

				// 同じ種類の隣接ジュエルがあるかチェック.
				if ( !flagAlreadyMarked && HasPair( mJustAddedPoints[ i ] ) )
				{
					// HasPair only tests the four neighbours; the walks below then collect the
					// whole connected set of this gem's type.
					List<Point> pointList = new List<Point>();

					pointList.Add( mJustAddedPoints[ i ] );

					TGem gem = mColumns[ mJustAddedPoints[ i ].X ].GetGem( mJustAddedPoints[ i ].Y );
					TGemType gemType = gem.GemType;
					
					if ( mJustAddedPoints[ i ].X < mColumnCount - 1 )
					{
						EstimateCombinations( ref pointList, new Point( mJustAddedPoints[ i ].X + 1, mJustAddedPoints[ i ].Y ), gemType, false );
					}
					if ( mJustAddedPoints[ i ].X > 0 )
					{
						EstimateCombinations( ref pointList, new Point( mJustAddedPoints[ i ].X - 1, mJustAddedPoints[ i ].Y ), gemType, true );
					}
					if ( i < mJustAddedPoints.Count )
					{
						if ( mJustAddedPoints[ i ].Y > 0 )
						{
							EstimateCombinationsVertical( ref pointList, new Point( mJustAddedPoints[ i ].X, mJustAddedPoints[ i ].Y - 1 ), gemType, true );
						}
						if ( mJustAddedPoints[ i ].Y < mValidRowCount )
						{
							EstimateCombinationsVertical( ref pointList, new Point( mJustAddedPoints[ i ].X, mJustAddedPoints[ i ].Y + 1 ), gemType, false );
						}
					}

					// A lone cell is dropped; lists of two or three are kept, but only lists
					// reaching sMinNumberToEliminate are counted or removed.
					if ( pointList.Count > 1 )
					{
						mCombinations.Add( pointList );
					}
				}
			}
			mJustAddedPoints.Clear();
		}

		/// <summary>
		/// Returns true when any orthogonal neighbour within the column range and below
		/// mValidRowCount has the same GemType as the cell.
		/// </summary>
		bool HasPair( Point point )
		{
			TGemType gemType = mColumns[ point.X ].GetGem( point.Y ).GemType;

			if ( point.X > 0 )
			{
				if ( mColumns[ point.X - 1 ].GetGem( point.Y ).GemType == gemType ) return true;
			}
			if ( point.X < mColumnCount - 1 )
			{
				if ( mColumns[ point.X + 1 ].GetGem( point.Y ).GemType == gemType ) return true;
			}
			if ( point.Y > 0 )
			{
				if ( mColumns[ point.X ].GetGem( point.Y - 1 ).GemType == gemType ) return true;
			}
			if ( point.Y < mValidRowCount - 1 )
			{
				if ( mColumns[ point.X ].GetGem( point.Y + 1 ).GemType == gemType ) return true;
			}

			return false;
		}

		/// <summary>
		/// マッチングの可能性をチェック
		/// </summary>
		void EstimateCombinations( ref List<Point> pointList, Point point, TGemType gemType, bool isToLeft )
		{
			// Walks one way along a row and starts up and down walks from each matching cell; with
			// EstimateCombinationsVertical this floods every orthogonally connected cell of
			// gemType, and the Contains check stops revisits so the recursion ends.
			if ( mColumns[ point.X ].GetGem( point.Y ).GemType == gemType )
			{
				if ( pointList.Contains( point ) ) return;

				pointList.Add( point );

				Point newPoint = point;
				if ( isToLeft )	newPoint.X--;
				else			newPoint.X++;

				if ( newPoint.X >= 0 && newPoint.X < mColumnCount )
				{
					EstimateCombinations( ref pointList, newPoint, gemType, isToLeft );
				}

				if ( point.Y > 0 )
				{
					EstimateCombinationsVertical( ref pointList, new Point( point.X, point.Y - 1 ), gemType, true );
				}
				if ( point.Y < mValidRowCount - 1 )
				{
					EstimateCombinationsVertical( ref pointList, new Point( point.X, point.Y + 1 ), gemType, false );
				}
			}
		}

		/// <summary>
		/// マッチングの可能性をチェック（縦）
		/// </summary>
		void EstimateCombinationsVertical( ref List<Point> pointList, Point point, TGemType gemType, bool isToBottom )
		{
			// Same walk along a column: isToBottom true steps Y down, and each matching cell
			// branches left and right.
			if ( mColumns[ point.X ].GetGem( point.Y ).GemType == gemType )
			{
				if ( pointList.Contains( point ) ) return;

				pointList.Add( point );

				Point newPoint = point;
				if ( isToBottom )	newPoint.Y--;
				else				newPoint.Y++;

				if ( newPoint.Y >= 0 && newPoint.Y < mRowCount )
				{
					EstimateCombinationsVertical( ref pointList, newPoint, gemType, isToBottom );
				}

				if ( point.X > 0 )
				{
					EstimateCombinations( ref pointList, new Point( point.X - 1, point.Y ), gemType, true );
				}
				if ( point.X < mColumnCount - 1 )
				{
					EstimateCombinations( ref pointList, new Point( point.X + 1, point.Y ), gemType, false );
				}
			}
		}

		// 消去する.
		void EliminateCombinations()
		{
			// Weight added to mGemsCount per removed gem grows with the chain: 1 at combo 1, 1.8
			// at combo 2, about 3.24 at combo 3.
			float gemCount = (float)Math.Pow(1.8f, (float)(mComboCount - 1));

			for ( int i = 0; i < mCombinations.Count; i++ )
			{
				if ( mCombinations[ i ].Count >= sMinNumberToEliminate )
				{
					TAudioManager.PlayCue2D( "Se_3" );

					for ( int j = 0; j < mCombinations[ i ].Count; j++ )
					{
						Point point = mCombinations[ i ][ j ];
						TGem gem = mColumns[ point.X ].GetGem( point.Y );

						//----------------------------------------------------
						// パーティクルを撒く
						//----------------------------------------------------
						Vector2 position2D = mColumns[ point.X ].GetGem( point.Y ).mBlendedPosition;
						TGemType gemType = mColumns[ point.X ].GetGem( point.Y ).GemType;
						
						if ( gemType != TGemType.None )
						{
							Vector3 position3D = new Vector3( position2D.X + 10, -position2D.Y - 10, 0 );
							// Emitters are indexed by the type value minus one; the emit point
							// shifts the position by 10 and negates Y.
							mParticleEmitters[ (int)gemType - 1 ].AddEmitPoint( position3D );
						}
						
						gem.SetState( TGemState.Diminishing );
						
						// While set, Update skips the matching branch and so never reaches
						// StartNextFalling.
						mIsUpdating = true;

						mGemsCount[ (int)mColumns[ point.X ].GetGem( point.Y ).GemType ] += gemCount;

						// Mana and score are added once per gem, each time with the full set size:
						// a set of 4 at combo 1 makes four calls with 4 and 1.
						float setGemCount = mCombinations[ i ].Count;

						mPlayer.AddMana( setGemCount, mComboCount );
						mPlayer.AddScore( setGemCount, mComboCount );

						// Lowers the column's landing row to the lowest removed cell so later
						// landings fill the gap.
						mColumns[ point.X ].mMaxGemHeight = Math.Min( mColumns[ point.X ].mMaxGemHeight, point.Y );

						if ( point.Y < mValidRowCount - 1 )
						{
							for ( int y = point.Y + 1; y < mValidRowCount; y++ )
							{
								TGem setGem = mColumns[ point.X ].GetGem( y );
								TGemType setGemType = mColumns[ point.X ].GetGem( y ).GemType;
								// Scans upward: diminishing gems are stepped over and the first
								// empty cell ends the scan. A later scan in the same column stops
								// at cells already emptied here, so a gem is never released twice.
								if ( setGemType != TGemType.None && setGem.State != TGemState.Diminishing )
								{
									//-------------------------------------------------------------
									// 自由落下をスタート.
									//-------------------------------------------------------------
									Point setPoint = new Point( point.X, y );
									
									// 消去中のＧＥＭではないなら自由落下開始.
									bool flagMarkedGem = false;
									// Cells of sets handled later in this loop are not Diminishing
									// yet, so membership is checked here to keep them out of free
									// fall.
									for ( int k = 0; k < mCombinations.Count; k++ )
									{
										if ( mCombinations[ k ].Count < sMinNumberToEliminate ) continue;
										
										if ( mCombinations[ k ].Contains( setPoint ) )
										{
											flagMarkedGem = true;
											break;
										}
									}

									if ( !flagMarkedGem )
									{
										mColumns[ point.X ].GetGem( y ).GemType = TGemType.None;
										AddFreeFallingGem( point.X, new TGem( setGemType, GetPositionFromGridCoordinates( ref setPoint ), setPoint ));
									}
								}
								else if ( setGemType == TGemType.None )
								{
									break;
								}
							}
						}
					}
				}

			}

			// Cleared after every call, including ones that removed nothing.
			mCombinations.Clear();
		}

		#region 書式等定数定義

		/// <summary>
		/// Fewest connected cells a set needs to be counted as a combo and removed.
		/// </summary>
		protected static readonly int sMinNumberToEliminate = 4;

		#endregion

		/// <summary>
		/// Each list holds the connected cells of one set; filled and emptied within one matching
		/// pass of Update.
		/// </summary>
		protected List<List<Point>> mCombinations = new List<List<Point>>();
	}

}
