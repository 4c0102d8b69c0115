/*
 * Runs an abstract falling-gem puzzle grid made of columns of gems, with a falling group, a
 * preview group, per-column lists of free-falling gems, a sealed level, gem counters and combo
 * statistics. Init builds the columns and groups, fills the preview and starts the first fall.
 * Update recomputes each column's top, advances every occupied gem, and keeps IsUpdating true
 * while any gem has state time left or a freeze is running. Setting LeftBottom lays out the
 * bounds, the spawn point and every cell. StartNextFalling ends the game when a spawn cell is
 * filled, moves the seal one row, or promotes the preview group.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Burst.Graphics;

namespace ObneBex.Game
{
	public abstract class TGrid
	{
		/// <summary>
		/// Half a cell's side in pixels, so a cell is 2 * sGemExtent wide. It is static and shared
		/// by all grids.
		/// </summary>
		public static int sGemExtent = 16;
		public static float sFixTimeCount = 0.5f;
		
		protected TPlayer mPlayer;
		protected TColumn[] mColumns;
		
		/// <summary>
		/// Rows include those above the playable area. The (rowCount, columnCount) constructor
		/// keeps exactly one extra row, and mStartPoint.Y = mValidRowCount puts the spawn point in
		/// the first row above the valid rows.
		/// </summary>
		protected int mRowCount = 14;
		protected int mValidRowCount = 12;
		protected int mColumnCount = 6;
		/// <summary>
		/// A value of -1 means nothing is sealed. StartNextFalling moves mSealedLevel one row per
		/// call toward mTargetSealedLevel, which AddSealedLevel clamps to [-1, mValidRowCount - 1].
		/// </summary>
		protected int mSealedLevel = -1;
		protected int mTargetSealedLevel = -1;

		protected Point mLeftBottom;
		protected Point mMiddleTop;
		protected Point mStartPoint;
		protected Rectangle mBounds;
		
		protected Vector2 mGemVelocity = new Vector2(1, 80);
		protected float mFreeFallingVelocity = 180;
		
		protected TGemGroup mFallingGemGroup;
		protected TGemGroup mSortedFallingGemGroup;
		protected TGemGroup mNextGemGroup;
		/// <summary>
		/// There is one list per column, kept in ascending row order by AddFreeFallingGem.
		/// </summary>
		protected List<TGem>[] mFreeFallingGems;
		protected bool mHasFreeFallingGems = false;
		protected bool mIsUpdating = false;
		/// <summary>
		/// Measured in seconds. It is set to 0.2 when the seal rises and counted down in Update,
		/// which emits overflow particles while it is positive.
		/// </summary>
		protected float mFreezeTime = 0;
		
		protected List<TParticleEmitter> mParticleEmitters;
		protected TParticleEmitter mOverflowEmitter;
		
		protected float[] mGemsCount;
		protected int mComboCount = 0;
		protected int mMaxComboCount = 0;
		protected int mTotalComboCount = 0;
		
		/// <summary>
		/// Cells filled by AddGem are recorded here.
		/// </summary>
		protected List<Point> mJustAddedPoints = new List<Point>();
		
		#region Constructor
		public TGrid()
		{
			Init();
		}
		
		public TGrid(Point leftBottom)
		{			
			Init();
			LeftBottom = leftBottom;
		}
		
		/// <summary>
		/// Counts are set before Init because Init sizes the arrays from them; for example (13, 6)
		/// gives 12 valid rows.
		/// </summary>
		public TGrid(int rowCount, int columnCount)
		{
			mRowCount = rowCount;
			mValidRowCount = mRowCount - 1;
			mColumnCount = columnCount;
			
			Init();
		}
		
		/// <summary>
		/// Order matters: the groups must exist before GetNextGemGroup fills the preview and
		/// StartNextFalling copies it into the falling group.
		/// </summary>
		private void Init()
		{
			mColumns = new TColumn[mColumnCount];
			mFreeFallingGems = new List<TGem>[mColumnCount];
			for (int i = 0; i < mColumnCount; i++)
			{
				mColumns[i] = new TColumn(mRowCount);
				mFreeFallingGems[i] = new List<TGem>();
			}
			
			mFallingGemGroup = new TGemGroup(this);
			mSortedFallingGemGroup = new TGemGroup(this);
			mNextGemGroup = new TGemGroup(this);
			
			mGemsCount = new float[5];
			
			GetNextGemGroup();
			StartNextFalling();
		}
		#endregion
		
		#region Update
		public virtual void Update(float dt)
		{
			// Scans from the top valid row down. The first occupied, non-diminishing gem at row j
			// sets mMaxGemHeight to j + 1. An empty column keeps its previous value.
			for (int i = 0; i < mColumnCount; i++)
			{
				for (int j = mValidRowCount - 1; j >= 0; j--)
				{
					TGem gem = mColumns[i].GetGem(j);
					if (gem.GemType != TGemType.None && gem.State != TGemState.Diminishing)
					{
						mColumns[i].mMaxGemHeight = j + 1;
						break;
					}
				}
			}
		
			// True while freeze time remains or any gem still has a positive StateDuration after
			// its update.
			mIsUpdating = (mFreezeTime > 0);
			for (int i = 0; i < mColumnCount; i++)
			{
				for (int j = 0; j < mRowCount; j++)
				{
					if (mColumns[i].GetGem(j).GemType != TGemType.None)
					{
						TGem gem = mColumns[i].GetGem(j);
						gem.Update(dt);
						mIsUpdating |= gem.StateDuration > 0;
					}
				}
			}
			
			if (mFreezeTime > 0)
			{
				mFreezeTime -= dt;
				// The emitter uses a Y-up space, hence the negated Y.
				for (int i = 0; i < mColumnCount; i++)
				{
					Vector3 emitPoint = new Vector3(mColumns[i].GetGem(mColumns[i].mMaxGemHeight).mBlendedPosition, 0);
					emitPoint.Y *= -1;
					emitPoint.Y -= sGemExtent;
					mOverflowEmitter.AddEmitPoint(emitPoint);
				}
			}
		}
		#endregion
		
		#region Helper Methods
		/// <summary>
		/// Uses the player's generator when a player is set, otherwise a new Random. Next(1, 5)
		/// yields type values 1 to 4. The third gem stays None unless NextDouble() &gt;= 0.75, a
		/// one-in-four chance, in which case it copies the second gem's type.
		/// </summary>
		protected void GetNextGemGroup()
		{
			Random random;
			if (mPlayer != null)
				random = mPlayer.RandomGenerator;
			else
				random = new Random();
			
			mNextGemGroup.Reset((TGemType)random.Next(1, 5),
								(TGemType)random.Next(1, 5),
								TGemType.None
							);
			if (random.NextDouble() >= 0.75)
				mNextGemGroup.Gems[2].GemType = mNextGemGroup.Gems[1].GemType;
		
		}
		
		protected void StartNextFalling()
		{
			// The spawn cells are mStartPoint and the cell to its right; if either is filled, the
			// player dies through ManaOverflow.
			if (mColumns[mStartPoint.X].GetGem(mStartPoint.Y).GemType != TGemType.None ||
				mColumns[mStartPoint.X + 1].GetGem(mStartPoint.Y).GemType != TGemType.None)
			{
				ManaOverflow();
				return;
			}
			
			// While the seal differs from its target, each call moves it one row and starts no new
			// group, so the caller has to call again.
			if (mTargetSealedLevel != mSealedLevel)
			{
				if (mTargetSealedLevel < mSealedLevel)
				{
					for (int i = 0; i < mColumnCount; i++)
					{
						// Here mSealedLevel is at least 0 because the target is at least -1. Gems
						// above the seal become free-falling copies shifted half a cell right,
						// from the left edge set in UpdateColumnsPosition, and their cells are
						// emptied.
						if (mSealedLevel >= 0 && mColumns[i].GetGem(mSealedLevel + 1).GemType != TGemType.None)
						{
							for (int j = mSealedLevel + 1; j < mRowCount; j++)
							{
								if (mColumns[i].GetGem(j).GemType != TGemType.None)
								{
									TGem gem = new TGem(mColumns[i].GetGem(j));
									gem.mBlendedPosition.X += sGemExtent;
									AddFreeFallingGem(i, gem);
									mColumns[i].GetGem(j).GemType = TGemType.None;
								}
							}
						}
						if (mColumns[i].GetGem(mSealedLevel).GemType != TGemType.None)
						{
							mColumns[i].mMaxGemHeight = mSealedLevel + 1;
						}
						else
						{
							mColumns[i].mMaxGemHeight = Math.Max(0, mTargetSealedLevel);
						}
					}
					mSealedLevel--;
				}
				else
				{
					// Raising starts a 0.2 s freeze instead of moving gems.
					mSealedLevel++;
					mFreezeTime = 200.0f / 1000.0f;
				}
			}
			else
			{			
				// The preview becomes the falling group before a new preview is drawn.
				mFallingGemGroup.Copy(mNextGemGroup);
				mFallingGemGroup.Reset();			
				GetNextGemGroup();
			}
		}
		
		/// <summary>
		/// Writes the type into the grid cell at gem.mPoint and marks it JustFix, then clears the
		/// source gem's type so it cannot be placed twice.
		/// </summary>
		protected void AddGem(TGem gem)
		{
			mColumns[gem.mPoint.X].GetGem(gem.mPoint.Y).GemType = gem.GemType;
			mColumns[gem.mPoint.X].GetGem(gem.mPoint.Y).SetState(TGemState.JustFix);
			gem.GemType = TGemType.None;
			
			mJustAddedPoints.Add(gem.mPoint);
		}
		
		#endregion
		
		
		
		#region Gem Operations
		/// <summary>
		/// Index i matches mGemsCount[i]; an array longer than five throws. ConsumeGemsHalf
		/// subtracts half of each amount.
		/// </summary>
		public void ConsumeGems(float[] gems)
		{
			for (int i = 0; i < gems.Length; i++)
			{
				mGemsCount[i] -= gems[i];
			}
		}
		
		public void ConsumeGemsHalf(float[] gems)
		{
			for (int i = 0; i < gems.Length; i++)
			{
				mGemsCount[i] -= gems[i] / 2;
			}
		}
		
		/// <summary>
		/// Inserts after the last gem with a lower row, so the order stays ascending and equal rows
		/// go first. For example, rows [2, 5] with a new gem at row 4 give index 1 and [2, 4, 5];
		/// an empty list gets index 0.
		/// </summary>
		protected void AddFreeFallingGem(int column, TGem gem)
		{
			int index = 0;
			for (int i = mFreeFallingGems[column].Count - 1; i >= 0; i--)
			{
				if (gem.mPoint.Y > mFreeFallingGems[column][i].mPoint.Y)
				{
					index = i + 1;
					break;
				}
			}
			mFreeFallingGems[column].Insert(index, gem);
			mHasFreeFallingGems = true;
		}
		
		#endregion
		
		#region Coordinates
		/// <summary>
		/// Returns the cell centre. With LeftBottom (100, 500) and extent 16, cell (1, 0) gives
		/// (148, 484).
		/// </summary>
		public Vector2 GetPositionFromGridCoordinates(ref Point coordinate)
		{
			return new Vector2(mLeftBottom.X + (coordinate.X * 2 + 1) * sGemExtent,
							   mLeftBottom.Y - (coordinate.Y * 2 + 1) * sGemExtent);
		}
		
		/// <summary>
		/// The inverse of GetPositionFromGridCoordinates: (148, 484) maps back to (1, 0). The int
		/// cast truncates toward zero, so a point slightly left of or below the grid still maps to
		/// 0; ClampPoint covers the other edges.
		/// </summary>
		public Point GetCoordinatesFromPosition(ref Vector2 position)
		{
			return new Point((int)((position.X - mLeftBottom.X) / (sGemExtent * 2)),
							 (int)((mLeftBottom.Y - position.Y) / (sGemExtent * 2)));
		}
		
		/// <summary>
		/// Clamps to all rows, including those above the valid area.
		/// </summary>
		public void ClampPoint(ref Point point)
		{
			point.X = Math.Max(0, point.X);
			point.X = Math.Min(mColumnCount - 1, point.X);
			point.Y = Math.Max(0, point.Y);
			point.Y = Math.Min(mRowCount - 1, point.Y);
		}
		#endregion
		
		#region Properties
		public Point LeftBottom
		{
			get { return mLeftBottom; }
			set
			{
				mLeftBottom = value;
				UpdatePositions();
			}
		}
		
		public Point MiddleTop { get { return mMiddleTop; } }
		public Point StartPoint { get { return mStartPoint; } }
		public Rectangle Bounds { get { return mBounds; } }
		
		public int ColumnCount { get { return mColumnCount; } }
		public int RowCount { get { return mRowCount; } }
		public int ValidRowCount { get { return mValidRowCount; } }
		
		public TColumn[] Columns { get { return mColumns; } }
		public TGemGroup FallingGemGroup { get { return mFallingGemGroup; } }
		public TGemGroup NextGemGroup { get { return mNextGemGroup; } }
		public List<TGem>[] FreeFallingGems { get { return mFreeFallingGems; } }
		
		public List<TParticleEmitter> ParticleEmitters { get { return mParticleEmitters; } set { mParticleEmitters = value; } }
		public TParticleEmitter OverflowEmitter { get { return mOverflowEmitter; } set { mOverflowEmitter = value; } }
		
		public float[] GemsCount { get { return mGemsCount; } }
		public int ComboCount { get { return mComboCount; } }
		
		public TPlayer Player { get { return mPlayer; } set { mPlayer = value; } }
		
		public bool HasFreeFallingGems { get { return mHasFreeFallingGems; } }
		
		public bool IsUpdating
		{ get { return mIsUpdating; } }
		
		public int SealedLevel { get { return mSealedLevel; } }
		public int MaxComboCount { get { return mMaxComboCount; } }
		public int TotalComboCount { get { return mTotalComboCount; } }
		
		public Vector2 GemVelocity { get { return mGemVelocity; } }
		#endregion
		
		
		#region Update Rendering Status
		/// <summary>
		/// The bounds cover only valid rows; 6 columns by 12 valid rows give 192 x 384 with the top
		/// at LeftBottom.Y - 384. The spawn column is 6 / 2 - 1 = 2. Preview gems sit at the right
		/// edge, one cell apart, starting from the top.
		/// </summary>
		private void UpdatePositions()
		{
			int backgroundWidth = mColumnCount * sGemExtent * 2;
			int backgroundHeight = mValidRowCount * sGemExtent * 2;
			mBounds = new Rectangle(mLeftBottom.X, mLeftBottom.Y - backgroundHeight, backgroundWidth, backgroundHeight);
			mMiddleTop = new Point(mLeftBottom.X + backgroundWidth / 2, mBounds.Top);
			mStartPoint = new Point(mColumnCount / 2 - 1, mValidRowCount);
			
			for (int i = 0; i < mNextGemGroup.Gems.Length; i++)
			{
				mNextGemGroup.Gems[i].mBlendedPosition = new Vector2(mBounds.Right, mBounds.Top + i * sGemExtent * 2);
			}
			
			mFallingGemGroup.ResetPosition();
			
			UpdateColumnsPosition();
		}
		
		private void UpdateColumnsPosition()
		{
			for (int i = 0; i < ColumnCount; i++)
			{	
				// Positions are top-left corners: row 0 has Y = LeftBottom.Y - 32.
				float x = mLeftBottom.X + i * 2 * sGemExtent;
				for (int j = 0; j < mRowCount; j++)
				{
					TGem gem = mColumns[i].GetGem(j);
					gem.mPoint.X = i;
					gem.mPoint.Y = j;
					gem.mBlendedPosition.X = x;
					gem.mBlendedPosition.Y = mLeftBottom.Y - (j * 2 + 2) * sGemExtent;
				}
			}
		}
		#endregion

		#region UpdateLogics
		protected void ManaOverflow()
		{
			mPlayer.Dead();
		}
		#endregion

		#region Effects Related
		
		/// <summary>
		/// For example, a target of -1 with level 3 becomes 2. A negative level lowers the target,
		/// but never below -1.
		/// </summary>
		public void AddSealedLevel(int level)
		{
			mTargetSealedLevel += level;
			mTargetSealedLevel = Math.Min(mTargetSealedLevel, mValidRowCount - 1);
			mTargetSealedLevel = Math.Max(-1, mTargetSealedLevel);
		}
		
		/// <summary>
		/// The first clear counts without touching the statistics; from the second consecutive
		/// clear on, the maximum and total are updated.
		/// </summary>
		protected void IncrementComboCount()
		{
			mComboCount++;
			if (mComboCount > 1)
			{
				mMaxComboCount = Math.Max(mComboCount, mMaxComboCount);
				mTotalComboCount++;
			}
		}
		
		public void ShakeAllGems()
		{
			for (int i = 0; i < mColumnCount; i++)
			{
				for (int j = 0; j < mRowCount; j++)
				{
					TGem gem = mColumns[i].GetGem(j);
					// Only gems in the Normal state are shaken.
					if (gem.GemType != TGemType.None && gem.State == TGemState.Normal)
					{
						mColumns[i].GetGem(j).SetState(TGemState.Shake);
					}
				}
			}
		}
		
		public void SetFallSpeed(float speed)
		{
			// Only the vertical speed changes.
			mGemVelocity.Y = speed;
		}
		#endregion
	}
}
