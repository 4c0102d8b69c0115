/*
 * Drives the falling three-gem piece on a TGrid: it holds each gem's type, grid cell and drawn
 * (blended) position, and turns input flags into sideways moves and quarter turns. Gem 1 is the
 * pivot, and the other two keep their place beside it in mOffsetFromCenter. Grid rows count
 * upward: Y - 1 is the row beneath, row 0 is the floor, and a Y at or beyond RowCount lies above
 * the grid and is treated as empty. Outside code sets the IsMovingLeft/Right and IsRotateCW/CCW
 * flags and calls UpdateMovement each frame. A rotation first turns every typed gem, then
 * ValidateRotations flips or kicks the result away from walls, the sealed level and occupied cells
 * before committing it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace ObneBex.Game
{
    /// <summary>
    /// 宝石组
    /// 用于控制游戏中下落的宝石按和改变宝石操作
    /// </summary>
    /// 

    public class TGemGroup
    {
        /// <summary>
        /// Allocates one slot per gem in every per-gem array and fills mGems with fresh TGem
        /// objects. Positions stay unset until ResetPosition or Reset runs, and the grid reference
        /// is kept for every bound and position lookup.
        /// </summary>
        public TGemGroup(TGrid grid)
        {
            mGrid = grid;

            mGems = new TGem[sMaxGemCount];
            mFixTimeCounts = new float[sMaxGemCount];
            mTargetPoints = new Point[sMaxGemCount];
            mNewRotationPoints = new Point[sMaxGemCount];

            for (int i = 0; i < sMaxGemCount; i++)
            {
                mGems[i] = new TGem();
            }
        }

        /// <summary>
        /// Copies only the gem types, slot by slot; positions, offsets and flags stay as they are,
        /// so ResetPosition is still needed to place the copied piece.
        /// </summary>
        public void Copy(TGemGroup gemGroup)
        {
            for (int i = 0; i < sMaxGemCount; i++)
            {
                mGems[i].GemType = gemGroup.mGems[i].GemType;
            }
        }

        /// <summary>
        /// The second type goes to slot 1, the pivot; like Copy, this leaves positions alone.
        /// </summary>
        public void Reset(TGemType gemType1, TGemType gemType2, TGemType gemType3)
        {
            mGems[0].GemType = gemType1;
            mGems[1].GemType = gemType2;
            mGems[2].GemType = gemType3;

        }

        /// <summary>
        /// 恢复宝石的位置
        /// </summary>
        public void ResetPosition()
        {
            // Lays the piece out as an L around the start point: pivot on it, gem 0 one row above,
            // gem 2 one column right. Example with start (3, 12): pivot (3, 12), gem 0 (3, 13),
            // gem 2 (4, 12), offsets (0, 1) and (1, 0).
            Point point = mGrid.StartPoint;

            mGems[1].mPoint = point;

            mGems[0].mPoint.X = point.X;
            mGems[0].mPoint.Y = point.Y + 1;

            mGems[0].mOffsetFromCenter.X = 0;
            mGems[0].mOffsetFromCenter.Y = 1;

            mGems[2].mPoint.X = point.X + 1;
            mGems[2].mPoint.Y = point.Y;

            mGems[2].mOffsetFromCenter.X = 1;
            mGems[2].mOffsetFromCenter.Y = 0;

            for (int i = 0; i < sMaxGemCount; i++)
            {
                // Snaps every drawn position to its cell, so no fall offset carries over from the
                // previous piece.
                mGems[i].mBlendedPosition = mGrid.GetPositionFromGridCoordinates(ref mGems[i].mPoint);
            }
        }

        /// <summary>
        /// 反方向的旋转
        /// </summary>

        private void RotateCCW(TGem gem)
        {
            // A gem sharing the pivot's cell matches none of the four cases below, so its stored
            // offset first puts it back beside the pivot. Called on the pivot itself, this only
            // adds the pivot's own offset, and the last lines then set that offset to zero because
            // the pivot is its own target.
            if (gem.mPoint.X == mGems[1].mPoint.X && gem.mPoint.Y == mGems[1].mPoint.Y)
            {
                gem.mPoint.X = mGems[1].mPoint.X + gem.mOffsetFromCenter.X;
                gem.mPoint.Y = mGems[1].mPoint.Y + gem.mOffsetFromCenter.Y;
            }

            Point temp = gem.mPoint;
            Point targetPoint = mGems[1].mPoint;

            // Each case moves a gem from an axis neighbour to the next one counter-clockwise: left
            // (-1, 0) goes to below (0, -1), below to right, right to above (0, 1), above to left.
            // A gem on neither of the pivot's axes is left where it is.
            if (temp.X < targetPoint.X && temp.Y == targetPoint.Y)
            {
                temp.X++;
                temp.Y--;
            }
            else if (temp.X > targetPoint.X && temp.Y == targetPoint.Y)
            {
                temp.X--;
                temp.Y++;
            }
            else if (temp.X == targetPoint.X && temp.Y > targetPoint.Y)
            {
                temp.X--;
                temp.Y--;
            }
            else if (temp.X == targetPoint.X && temp.Y < targetPoint.Y)
            {
                temp.X++;
                temp.Y++;
            }

            // The offset is recomputed from the result, so the restore step above can rebuild this
            // placement later.
            gem.mPoint = temp;
            gem.mOffsetFromCenter.X = temp.X - targetPoint.X;
            gem.mOffsetFromCenter.Y = temp.Y - targetPoint.Y;
        }

        /// <summary>
        /// 正方向的旋转
        /// </summary>
        private void RotateCW(TGem gem)
        {
            if (gem.mPoint.X == mGems[1].mPoint.X && gem.mPoint.Y == mGems[1].mPoint.Y)
            {
                gem.mPoint.X = mGems[1].mPoint.X + gem.mOffsetFromCenter.X;
                gem.mPoint.Y = mGems[1].mPoint.Y + gem.mOffsetFromCenter.Y;
            }

            Point temp = gem.mPoint;
            Point targetPoint = mGems[1].mPoint;

            // The same four cases turned the other way: left (-1, 0) goes to above (0, 1), above
            // to right, right to below (0, -1), below to left. Two calls in a row send a gem to
            // the opposite side of the pivot.
            if (temp.X < targetPoint.X && temp.Y == targetPoint.Y)
            {
                temp.X++;
                temp.Y++;
            }
            else if (temp.X > targetPoint.X && temp.Y == targetPoint.Y)
            {
                temp.X--;
                temp.Y--;
            }
            else if (temp.X == targetPoint.X && temp.Y > targetPoint.Y)
            {
                temp.X++;
                temp.Y--;
            }
            else if (temp.X == targetPoint.X && temp.Y < targetPoint.Y)
            {
                temp.X--;
                temp.Y++;
            }

            gem.mPoint = temp;
            gem.mOffsetFromCenter.X = temp.X - targetPoint.X;
            gem.mOffsetFromCenter.Y = temp.Y - targetPoint.Y;
        }

        /// <summary>
        /// 向左边移动
        /// </summary>
        private void ProcessMoveLeft(float dt)
        {
            // Time adds up only while this runs, that is while the left flag is set, so a held
            // input repeats once per interval. With dt = 0.016 the counter reaches 0.112 on the
            // seventh call, the move fires and the counter drops to 0, discarding the 0.012
            // excess.
            mMoveLeftTimeCounter += dt;

            if (mMoveLeftTimeCounter >= mMoveTimeInterval)
            {
                // Cleared before the checks, so a blocked attempt also waits a full interval
                // before it is tried again.
                mMoveLeftTimeCounter = 0.0f;

                for (int i = 0; i < mGems.Length; i++)
                {
                    if (mGems[i].GemType != TGemType.None)
                    {
                        Point temp = mGems[i].mPoint;

                        // One blocked gem cancels the whole move by returning, so the piece never
                        // splits; gems of type None are not checked.
                        if (temp.X - 1 < 0)
                        {
                            return;
                        }
                        if (temp.Y < mGrid.RowCount)
                        {
                            if (mGrid.Columns[temp.X - 1].GetGem(temp.Y).GemType != TGemType.None)
                            {
                                return;
                            }
                        }

                        if (temp.Y > 0 && temp.Y < mGrid.RowCount && temp.Y < mGrid.RowCount)
                        {
                            // When the drawn Y exceeds the cell's Y by 1.0 or more, the gem is
                            // taken to reach into row Y - 1 as well, so the cell to the left in
                            // that row must also be free.
                            if (mGems[i].mBlendedPosition.Y - mGrid.GetPositionFromGridCoordinates(ref temp).Y >= 1.0f)
                            {
                                if (mGrid.Columns[temp.X - 1].GetGem(temp.Y - 1).GemType != TGemType.None)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }

                // Every slot shifts, typed or not, keeping the group's shape; only blended X snaps
                // to the new column, so the fall animation in Y is untouched.
                for (int i = 0; i < mGems.Length; i++)
                {
                    mGems[i].mPoint.X -= 1;
                    mGems[i].mBlendedPosition.X = mGrid.GetPositionFromGridCoordinates(ref mGems[i].mPoint).X;
                }
            }
        }

        /// <summary>
        /// 向右边移动
        /// </summary>
        private void ProcessMoveRight(float dt)
        {
            // Same checks as ProcessMoveLeft with its own counter, so holding both directions runs
            // two independent timers; the right wall is column ColumnCount - 1.
            mMoveRightTimeCounter += dt;

            if (mMoveRightTimeCounter >= mMoveTimeInterval)
            {
                mMoveRightTimeCounter = 0.0f;

                for (int i = 0; i < mGems.Length; i++)
                {
                    if (mGems[i].GemType != TGemType.None)
                    {
                        Point temp = mGems[i].mPoint;

                        if (temp.X + 1 >= mGrid.ColumnCount)
                        {
                            return;
                        }
                        if (temp.Y < mGrid.RowCount)
                        {
                            if (mGrid.Columns[temp.X + 1].GetGem(temp.Y).GemType != TGemType.None)
                            {
                                return;
                            }
                        }

                        if (temp.Y > 0 && temp.Y < mGrid.RowCount)
                        {
                            if (mGems[i].mBlendedPosition.Y - mGrid.GetPositionFromGridCoordinates(ref temp).Y >= 1.0f)
                            {
                                if (mGrid.Columns[temp.X + 1].GetGem(temp.Y - 1).GemType != TGemType.None)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < mGems.Length; i++)
                {
                    mGems[i].mPoint.X += 1;
                    mGems[i].mBlendedPosition.X = mGrid.GetPositionFromGridCoordinates(ref mGems[i].mPoint).X;
                }
            }
        }

        /// <summary>
        /// 正方向的旋转
        /// </summary>
        private void ProcessRotateCW()
        {
            // The gems' points change here already; the recorded candidates are what
            // ValidateRotations adjusts and finally writes back over those points.
            for (int i = 0; i < sMaxGemCount; i++)
            {
                if (mGems[i].GemType != TGemType.None)
                {
                    RotateCW(mGems[i]);

                    mNewRotationPoints[i] = mGems[i].mPoint;
                }

            }
            // true makes a shaft flip in ValidateRotations continue clockwise.
            ValidateRotations(true);
        }

        /// <summary>
        /// 反方向的旋转
        /// </summary>
        private void ProcessRotateCCW()
        {
            for (int i = 0; i < sMaxGemCount; i++)
            {
                if (mGems[i].GemType != TGemType.None)
                {
                    RotateCCW(mGems[i]);

                    mNewRotationPoints[i] = mGems[i].mPoint;

                }
            }

            ValidateRotations(false);
        }

        private bool IsPointValid(Point point)
        {
            return point.X >= 0 && point.X < mGrid.ColumnCount && point.Y >= 0 && point.Y < mGrid.RowCount;
        }

        private TGem GetGemFromGrid(Point point)
        {
            // No bounds check here; the caller tests IsPointValid first.
            return mGrid.Columns[point.X].GetGem(point.Y);
        }

        /// <summary>
        /// The left wall counts as blocked, as does an occupied cell in the pivot's row to the
        /// left. As in the moves, a row above the grid holds nothing.
        /// </summary>
        private bool HasLeftBound(int gemIndex)
        {
            if (mGems[gemIndex].mPoint.X <= 0)
            {
                return true;
            }

            return mGems[gemIndex].mPoint.Y < mGrid.RowCount
                && mGrid.Columns[mGems[gemIndex].mPoint.X - 1].GetGem(mGems[gemIndex].mPoint.Y).GemType != TGemType.None;
        }

        /// <summary>
        /// The last column, or an occupied cell to the right in the same row, counts as blocked.
        /// </summary>
        private bool HasRightBound(int gemIndex)
        {
            if (mGems[gemIndex].mPoint.X >= mGrid.ColumnCount - 1)
            {
                return true;
            }

            return mGems[gemIndex].mPoint.Y < mGrid.RowCount
                && mGrid.Columns[mGems[gemIndex].mPoint.X + 1].GetGem(mGems[gemIndex].mPoint.Y).GemType != TGemType.None;
        }

        private bool HasLowBound(int gemIndex)
        {
            // A cell outside the grid, including one above it, never reports support; on row 0 the
            // floor blocks, otherwise the cell beneath decides.
            if (!IsPointValid(mGems[gemIndex].mPoint))
            {
                return false;
            }

            if (mGems[gemIndex].mPoint.Y <= 0)
            {
                return true;
            }

            return mGrid.Columns[mGems[gemIndex].mPoint.X].GetGem(mGems[gemIndex].mPoint.Y - 1).GemType != TGemType.None;
        }

        /// <summary>
        /// 验证旋转是否有效
        /// </summary>
        private void ValidateRotations(bool isCWRotation)
        {
            bool needRotateWithHighGemInLeftBound = false;
            bool needRotateWithHighGemInRightBound = false;
            bool needRotateWithHighGemInLowBound = false;


            // Only the pivot's surroundings are tested, at the cell the first turn left it in, and
            // only left and right feed the flip below.
            needRotateWithHighGemInLeftBound |= HasLeftBound(1);
            needRotateWithHighGemInRightBound |= HasRightBound(1);
            needRotateWithHighGemInLowBound |= HasLowBound(1);

            if (needRotateWithHighGemInLeftBound)
            {
                if (needRotateWithHighGemInRightBound)
                {
                    // Walled in on both sides, a quarter turn would push a side gem into a wall,
                    // so each typed non-pivot gem turns once more in the same direction, a half
                    // turn overall. Example: a gem above the pivot turned CW goes right to (1, 0),
                    // then on to below (0, -1), so the piece stays vertical with its ends swapped.
                    for (int i = 0; i < sMaxGemCount; i++)
                    {
                        if (i == 1)
                        {
                            // The pivot's candidate stays its current cell, since the flip turns
                            // around it.
                            mNewRotationPoints[i] = mGems[i].mPoint;

                        }
                        else if (mGems[i].GemType != TGemType.None)
                        {
                            if (isCWRotation)
                            {
                                RotateCW(mGems[i]);

                            }
                            else
                            {
                                RotateCCW(mGems[i]);
                            }

                            mNewRotationPoints[i] = mGems[i].mPoint;
                        }
                    }

                }
            }

            //向左或者向右超出边界

            bool needMoveRightWithLeftBound = false;
            bool needMoveLeftWithRightBound = false;
            bool needMoveUpWithLowBound = false;

            // Each typed gem's candidate only raises flags, so however many gems offend, the kick
            // is at most one cell per axis.
            for (int i = 0; i < sMaxGemCount; i++)
            {
                if (mGems[i].GemType != TGemType.None)
                {
                    Point newPoint = mNewRotationPoints[i];

                    if (newPoint.X < 0)
                    {
                        needMoveRightWithLeftBound = true;
                    }
                    if (newPoint.X >= mGrid.ColumnCount)
                    {
                        needMoveLeftWithRightBound = true;
                    }
                    // Landing under the grid or at or below the sealed level asks for a one-row
                    // lift.
                    if (newPoint.Y < 0 || newPoint.Y <= mGrid.SealedLevel)
                    {
                        needMoveUpWithLowBound = true;
                    }

                    // A cell holding a gem that is still diminishing does not block; for a
                    // blocking cell, the side of the pivot the candidate lies on picks the kick
                    // direction.
                    if (IsPointValid(newPoint) && GetGemFromGrid(newPoint).GemType != TGemType.None
                        && GetGemFromGrid(newPoint).State != TGemState.Diminishing)
                    {
                        // Offsets are measured from the pivot's point after the first turn.
                        // Example: a candidate one column right of the pivot on an occupied cell
                        // gives offsetX = 1, so the piece is pushed one column left.
                        int offsetX = newPoint.X - mGems[1].mPoint.X;
                        int offsetY = newPoint.Y - mGems[1].mPoint.Y;

                        if (offsetX > 0)
                        {
                            needMoveLeftWithRightBound = true;
                        }
                        else if (offsetX < 0)
                        {
                            needMoveRightWithLeftBound = true;
                        }

                        // A clash above or below the pivot is resolved only by lifting, never by
                        // moving down.
                        if (offsetY != 0)
                        {
                            needMoveUpWithLowBound = true;
                        }
                    }
                }
            }

            // Left and right requests cancel, giving an X shift of 0. Example with the right side
            // free: pivot at column 0 turned CCW from above puts a gem at X = -1, so finalOffsetX
            // = 1 moves the pivot to column 1 and that gem to column 0.
            int finalOffsetX = 0;

            if (needMoveRightWithLeftBound)
            {
                finalOffsetX += 1;
            }
            if (needMoveLeftWithRightBound)
            {
                finalOffsetX -= 1;
            }

            int finalOffsetY = 0;

            if (needMoveUpWithLowBound)
            {
                finalOffsetY += 1;
            }

            if (finalOffsetX != 0 || finalOffsetY != 0)
            {
                for (int i = 0; i < sMaxGemCount; i++)
                {
                    if (mGems[i].GemType != TGemType.None)
                    {
                        mNewRotationPoints[i].X += finalOffsetX;
                        mNewRotationPoints[i].Y += finalOffsetY;
                    }
                }
            }

            Point centerPoint = mNewRotationPoints[1];
            Vector2 centerPosition = mGrid.GetPositionFromGridCoordinates(ref centerPoint);

            // Sub-cell distance between the pivot's drawn Y and the Y of its final cell, taken
            // once so every gem gets the same value.
            float offset = mGems[1].mBlendedPosition.Y - centerPosition.Y;

            for (int i = 0; i < sMaxGemCount; i++)
            {
                if (mGems[i].GemType != TGemType.None)
                {
                    Point point = mNewRotationPoints[i];
                    Vector2 position = mGrid.GetPositionFromGridCoordinates(ref point);
               

                    mGems[i].mBlendedPosition.X = position.X;

                    // Any kick or flip snaps Y to the new cells; a plain turn keeps the fall
                    // offset, so the piece keeps its smooth descent instead of jumping.
                    if (needMoveUpWithLowBound || needMoveLeftWithRightBound
                        || needMoveRightWithLeftBound || needRotateWithHighGemInLeftBound || needRotateWithHighGemInRightBound)
                    {
                        mGems[i].mBlendedPosition.Y = position.Y;
                    }
                    else
                    {
                        mGems[i].mBlendedPosition.Y = position.Y + offset;
                    }
                 
                    // Writing the candidate here makes the turn final; untyped slots were never
                    // turned and keep their old point.
                    mGems[i].mPoint = point;
                }
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Places the piece at the start point first, then marks it controllable and valid and
            // zeroes every fix time. All five input flags are cleared, so input from the previous
            // piece has to be set again.
            ResetPosition();

            mCanControl = true;
            mIsValid = true;

            for (int i = 0; i < sMaxGemCount; i++)
            {
                mFixTimeCounts[i] = 0.0f;
            }

            mIsMovingLeft = false;
            mIsMovingRight = false;
            mIsFastFalling = false;
            mIsRotateCW = false;
            mIsRotateCCW = false;

            
        }

        /// <summary>
        /// 更新宝石运动
        /// </summary>
        /// <param name="dt"></param>
        public void UpdateMovement(float dt)
        {
            // Left and right both run when both flags are set, each on its own timer; rotations
            // come after the moves, so a turn starts from the column the piece has just moved to.
            if (mIsMovingLeft)
            {
                ProcessMoveLeft(dt);
            }
            if (mIsMovingRight)
            {
                ProcessMoveRight(dt);
            }
           
            if (mIsRotateCW)
            {
                // Cleared before use, so each request gives one quarter turn; another turn needs
                // the flag set again.
                mIsRotateCW = false;
                ProcessRotateCW();
            }
            if (mIsRotateCCW)
            {
                mIsRotateCCW = false;
                ProcessRotateCCW();
            }
        }

        /// <summary>
        /// Within this class only Reset writes it.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return mIsValid;
            }
            set
            {
                mIsValid = value;
            }
        }

        /// <summary>
        /// Returns the live array, so callers edit the group's gems directly. A replacement array
        /// needs at least sMaxGemCount entries, as the loops here run up to that count and Reset
        /// and ResetPosition use slots 0 to 2.
        /// </summary>
        public TGem[] Gems
        {
            get
            {
                return mGems;
            }
            set
            {
                mGems = value;
            }
        }

        public bool CanControl
        {
            get
            {
                return mCanControl;
            }
            set
            {
                mCanControl = value;
            }
        }

        public bool IsFastFalling
        {
            get
            {
                return mIsFastFalling;
            }
            set
            {
                mIsFastFalling = value;
            }
        }

        public bool IsMovingLeft
        {
            get
            {
                return mIsMovingLeft;
            }
            set
            {
                mIsMovingLeft = value;
            }
        }
        public bool IsMovingRight
        {
            get
            {
                return mIsMovingRight;
            }
            set
            {
                mIsMovingRight = value;
            }
        }
        public bool IsRotateCW
        {
            get
            {
                return mIsRotateCW;
            }
            set
            {
                mIsRotateCW = value;
            }
        }

        public bool IsRotateCCW
        {
            get
            {
                return mIsRotateCCW;
            }
            set
            {
                mIsRotateCCW = value;
            }
        }
       

        /// <summary>
        /// Per-gem timers that this class only allocates and zeroes in Reset.
        /// </summary>
        public float[] FixTimeCounts
        {
            get
            {
                return mFixTimeCounts;
            }
            set
            {
                mFixTimeCounts = value;
            }
        }
       
        /// <summary>
        /// Holds one point per gem; this class only allocates the array.
        /// </summary>
        public Point[] TargetPoints
        {
            get
            {
                return mTargetPoints;
            }
            set
            {
                mTargetPoints = value;
            }
        }


        /// <summary>
        /// 一个宝石组中的三个宝石
        /// </summary>
        public static int sMaxGemCount = 3;

        /// <summary>
        /// 当前宝石组的网格
        /// </summary>
        private TGrid mGrid;

        /// <summary>
        /// 三个宝石
        /// </summary>
        private TGem[] mGems;

        /// <summary>
        /// 每个宝石落到目标点的数置时间
        /// </summary>
        private float[] mFixTimeCounts;

        /// <summary>
        /// 宝石下落的目标点
        /// </summary>
        private Point[] mTargetPoints;

        /// <summary>
        /// 宝石旋转后的目标点
        /// </summary>
        private Point[] mNewRotationPoints;

        /// <summary>
        /// 是否处于有效状态
        /// </summary>
        private bool mIsValid;

        /// <summary>
        /// 是否可控
        /// </summary>
        private bool mCanControl;

        /// <summary>
        /// 是否处于快速下落状态
        /// </summary>
        private bool mIsFastFalling;

        /// <summary>
        /// 是否向左移动
        /// </summary>
        private bool mIsMovingLeft;
        /// <summary>
        /// 是否向右移动
        /// </summary>
        private bool mIsMovingRight;
        /// <summary>
        /// 是否正方向的旋转
        /// </summary>
        private bool mIsRotateCW;
        /// <summary>
        /// 是要反方向的旋转
        /// </summary>
        private bool mIsRotateCCW;

        /// <summary>
        /// 左移时间累积
        /// </summary>
        private float mMoveLeftTimeCounter;
        /// <summary>
        /// 右移时间累积
        /// </summary>
        private float mMoveRightTimeCounter;
        /// <summary>
        /// 移动时间间隔时间
        /// </summary>
        private float mMoveTimeInterval = 0.1f;
    }
}
