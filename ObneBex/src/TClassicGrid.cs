/*
 * Runs the classic falling-gem rules on a grid of columns, each tracking how high its stack
 * reaches. After base.Update, each frame runs one of three branches: move the player's falling
 * group until a gem settles, drop loose gems column by column, or, once both are idle and
 * mIsUpdating is off, find connected same-typed groups around just-placed gems, clear those of
 * four or more, and call StartNextFalling. Clearing lowers column heights and turns unmatched gems
 * above a cleared cell into loose fallers. Each idle pass that clears a group adds one to
 * mComboCount, which weights the score of later clears until a new controlled group appears.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace ObneBex.Game
{
    /// <summary>
    /// One column of gem slots indexed by row; mMaxGemHeight is the row a landing gem takes, the
    /// first row above the stack, as the landing and target code below uses it.
    /// </summary>
    public struct TColumn
    {
        public int mMaxGemHeight;
        private TGem[] mGems;
        
        /// <summary>
        /// Fills every slot with a gem object so lookups never meet null; the grid treats a slot as
        /// empty when its type is None, and the height starts at zero.
        /// </summary>
        public TColumn(int columnHeight)
        {
            mMaxGemHeight = 0;
            mGems = new TGem[columnHeight];
            for (int iRow = 0; iRow < columnHeight; iRow++)
            {
                mGems[iRow] = new TGem();
            }
        }

        /// <summary>
        /// Returns the stored gem itself, not a copy: the grid sets type and state through this
        /// result, so those changes land in the column.
        /// </summary>
        public TGem GetGem(int index)
        {
            return mGems[index];
        }
    };

    public class TClassicGrid : TGrid
    {
        /// <summary>
        /// Smallest connected group that is cleared; smaller groups are still collected but only
        /// dropped when EliminateCombinations empties the list.
        /// </summary>
        protected static readonly int sMinNumberToEliminate = 4;
        /// <summary>
        /// Connected same-typed groups of two or more points, filled by CheckCombination and
        /// emptied by EliminateCombinations within the same idle pass of Update.
        /// </summary>
        protected List<List<Point>> mCombinations = new List<List<Point>>();

        public TClassicGrid() : base()
        {

        }

        public TClassicGrid(Point leftBottom) : base(leftBottom)
        {

        }

        public override void Update(float dt)
        {
            base.Update(dt);

            if (mFallingGemGroup.IsValid)
            {
                // A controlled group in play ends any chain, so the next clear counts from one
                // again.
                mComboCount = 0;
                mFallingGemGroup.UpdateMovement(dt);
                UpdateFallingGemGroup(dt);
            }
            else if (mHasFreeFallingGems)
            {
                UpdateFreeFallingGems(dt);
            }
            else if (!mIsUpdating)
            {
                CheckCombination();

                // A pass counts toward the chain only if some group reaches the clear size; groups
                // of two or three do not.
                bool iObneBexHasCombination = false;
                for (int i = 0; i < mCombinations.Count; ++i)
                {
                    if (mCombinations[i].Count >= sMinNumberToEliminate)
                    {
                        iObneBexHasCombination = true;
                        break;
                    }
                }
                if (iObneBexHasCombination)
                {
                    mComboCount++;
                    // The combo message appears from the second clearing pass in a chain; a single
                    // clear shows nothing.
                    if (mComboCount > 1)
                    {
                        mPlayer.Messenger.AddComboMessage(new Vector2(
                            mLeftBottom.X + mBounds.Width / 5, mMiddleTop.Y),
                            mComboCount);
                    }
                }
                // Runs even when no group qualifies, so mCombinations is emptied either way.
                EliminateCombinations();

                // Clearing sets mIsUpdating, so a pass that removed gems skips spawning; only a
                // pass with nothing to clear and no loose gems starts the next group.
                if (!mIsUpdating && !mHasFreeFallingGems)
                {
                    StartNextFalling();
                }
            }
        }

        /// <summary>
        /// Moves the player's group down, picks each gem's landing row, and once a gem rests long
        /// enough on its stack writes it into the grid and hands the others to the loose-gem lists,
        /// which ends the group.
        /// </summary>
        private void UpdateFallingGemGroup(float dt)
        {
            bool fallingFinished = false;
            for (int i = 0; i < TGemGroup.sMaxGemCount; ++i)
            {
                // Copies references, so moving the sorted entries moves the same gems the group
                // holds.
                mSortedFallingGemGroup.Gems[i] = mFallingGemGroup.Gems[i];
            }

            // sort
            if (mSortedFallingGemGroup.Gems[2].GemType == TGemType.None)
            {
                // Screen Y grows as gems fall, so the larger Y is the lower gem; with two gems the
                // lower one goes first.
                if (mSortedFallingGemGroup.Gems[0].mBlendedPosition.Y < mSortedFallingGemGroup.Gems[1].mBlendedPosition.Y)
                {
                    TGem tmp = mSortedFallingGemGroup.Gems[0];
                    mSortedFallingGemGroup.Gems[0] = mSortedFallingGemGroup.Gems[1];
                    mSortedFallingGemGroup.Gems[1] = tmp;
                }
            }
            else
            {
                // With three gems, index 0 gets the largest Y, the lowest gem, whatever the
                // variable is called, and the other two are ordered the same way, so the array
                // runs bottom to top.
                int minYIndex = 0;
                float minY = mSortedFallingGemGroup.Gems[minYIndex].mBlendedPosition.Y;
                for (int i = 1; i < TGemGroup.sMaxGemCount; ++i)
                {
                    if (mSortedFallingGemGroup.Gems[i].mBlendedPosition.Y > minY)
                    {
                        minYIndex = i;
                        minY = mSortedFallingGemGroup.Gems[i].mBlendedPosition.Y;
                    }
                }

                if (minYIndex != 0)
                {
                    TGem tmp = mSortedFallingGemGroup.Gems[0];
                    mSortedFallingGemGroup.Gems[0] = mSortedFallingGemGroup.Gems[minYIndex];
                    mSortedFallingGemGroup.Gems[minYIndex] = tmp;
                }

                if (mSortedFallingGemGroup.Gems[1].mBlendedPosition.Y < mSortedFallingGemGroup.Gems[2].mBlendedPosition.Y)
                {
                    TGem tmp = mSortedFallingGemGroup.Gems[1];
                    mSortedFallingGemGroup.Gems[1] = mSortedFallingGemGroup.Gems[2];
                    mSortedFallingGemGroup.Gems[2] = tmp;
                }
            }

            for (int i = 0; i < TGemGroup.sMaxGemCount; ++i)
            {
                TGem iGem = mSortedFallingGemGroup.Gems[i];
                if (iGem.GemType != TGemType.None)
                {
                    // Counts gems already placed lower in the same column so they stack: for a
                    // vertical pair over a column of height 5, the lower gem targets row 5 and the
                    // upper row 6.
                    int iSameCol = 0;
                    for (int j = 0; j < i; ++j)
                    {
                        if (mSortedFallingGemGroup.Gems[j].mPoint.X == iGem.mPoint.X)
                        {
                            iSameCol++;
                        }
                    }
                    
                    Point idealPoint = new Point(iGem.mPoint.X, mColumns[iGem.mPoint.X].mMaxGemHeight + iSameCol);
                    // A target at or beyond mRowCount is not stored, leaving the slot's previous
                    // target in place.
                    if (idealPoint.Y < mRowCount)
                    {
                        mSortedFallingGemGroup.TargetPoints[i] = idealPoint;
                    }
                }
            }

            // If any gem has reached its target, no gem of the group moves this frame, so one half
            // of a pair stopping on a higher stack holds the other half where it is.
            bool iNextGemIsJumping = false;
            for (int i = 0; i < TGemGroup.sMaxGemCount; ++i)
            {
                TGem iGem = mSortedFallingGemGroup.Gems[i];
                if (iGem.GemType != TGemType.None)
                {
                    Point iTargetPoint = mSortedFallingGemGroup.TargetPoints[i];
                    Vector2 iTargetPosition = GetPositionFromGridCoordinates(ref iTargetPoint);
                    
                    // The 0.1 tolerance absorbs float drift left after the clamp below.
                    if (iGem.mBlendedPosition.Y >= iTargetPosition.Y - 0.1f)
                    {
                        iNextGemIsJumping = true;
                        break;
                    }
                }
            }

            for (int i = 0; i < TGemGroup.sMaxGemCount; ++i)
            {
                TGem iGem = mSortedFallingGemGroup.Gems[i];
                if (iGem.GemType != TGemType.None)
                {
                    Point iTargetPoint = mSortedFallingGemGroup.TargetPoints[i];
                    Vector2 iTargetPosition = GetPositionFromGridCoordinates(ref iTargetPoint);

                    if (iGem.mBlendedPosition.Y >= iTargetPosition.Y - 0.1f)
                    {
                        // Resting time builds up per gem; fast falling skips the wait.
                        mSortedFallingGemGroup.FixTimeCounts[i] += dt;
                        // A resting gem is committed only when its target equals the column's
                        // current height, that is, it sits directly on the stack rather than on a
                        // partner not yet placed.
                        if ((mSortedFallingGemGroup.FixTimeCounts[i] >= sFixTimeCount || mFallingGemGroup.IsFastFalling) &&
                            mSortedFallingGemGroup.TargetPoints[i].Y == mColumns[mSortedFallingGemGroup.TargetPoints[i].X].mMaxGemHeight)
                        {
                            // Recording the point lets CheckCombination test it for matches on the
                            // next idle pass.
                            mJustAddedPoints.Add(iGem.mPoint);
                            AddGem(mSortedFallingGemGroup.Gems[i]);
                            fallingFinished = true;
                        }
                    }
                    else if (!iNextGemIsJumping)
                    {
                        // Moving again resets the rest timer.
                        mSortedFallingGemGroup.FixTimeCounts[i] = 0;
                        float dv = mGemVelocity.Y * dt;
                        if (mFallingGemGroup.IsFastFalling && mFallingGemGroup.CanControl)
                        {
                            // Fast falling under control moves six times as far per frame.
                            dv *= 6.0f;
                        }
                        mSortedFallingGemGroup.Gems[i].mBlendedPosition.Y += dv;
                        
                        // Clamped so a large dt cannot carry the gem past its landing spot.
                        if (mSortedFallingGemGroup.Gems[i].mBlendedPosition.Y > iTargetPosition.Y)
                        {
                            mSortedFallingGemGroup.Gems[i].mBlendedPosition.Y = iTargetPosition.Y;
                        }

                        mSortedFallingGemGroup.Gems[i].mPoint.Y = GetCoordinatesFromPosition(
                            ref mSortedFallingGemGroup.Gems[i].mBlendedPosition).Y;

                        // If the row derived from the position lies below the stack top, the gem
                        // is snapped onto the top so it never overlaps stacked gems.
                        if (mSortedFallingGemGroup.Gems[i].mPoint.Y < mColumns[mSortedFallingGemGroup.Gems[i].mPoint.X].mMaxGemHeight)
                        {
                            mSortedFallingGemGroup.Gems[i].mPoint.Y = mColumns[mSortedFallingGemGroup.Gems[i].mPoint.X].mMaxGemHeight;
                            mSortedFallingGemGroup.Gems[i].mBlendedPosition.Y = GetPositionFromGridCoordinates(
                                ref mSortedFallingGemGroup.Gems[i].mPoint).Y;
                        }
                    }
                }
            }

            // Once any gem is committed the group dissolves: every gem still holding a type is
            // passed as a copy to its column's loose list and cleared in the group, and the group
            // is marked invalid so Update stops calling this method.
            if (fallingFinished)
            {
                for (int i = 0; i < TGemGroup.sMaxGemCount; ++i)
                {
                    if (mSortedFallingGemGroup.Gems[i].GemType != TGemType.None)
                    {
                        AddFreeFallingGem(mSortedFallingGemGroup.Gems[i].mPoint.X, new TGem(mSortedFallingGemGroup.Gems[i]));
                        mSortedFallingGemGroup.Gems[i].GemType= TGemType.None;
                    }
                }
                mFallingGemGroup.IsValid = false;
            }
        }

        /// <summary>
        /// Drops loose gems per column; list position i is meant to settle at the column height
        /// plus i, and only the front gem can land, so gems behind wait until those ahead are
        /// placed.
        /// </summary>
        private void UpdateFreeFallingGems(float dt)
        {
            // Recomputed on each call: true when any column list was non-empty as this pass
            // reached it.
            mHasFreeFallingGems = false;
            for (int iCol = 0; iCol < mColumnCount; iCol++)
            {
                if (mFreeFallingGems[iCol].Count > 0)
                {
                    mHasFreeFallingGems = true;

                    // The index advances only when a gem stays in the list; landing removes index
                    // 0, so the next gem becomes the front and is checked at once against the
                    // height read afresh.
                    for (int iFreeFallingIndex = 0; iFreeFallingIndex < mFreeFallingGems[iCol].Count; )
                    {
                        
                        int baseColumnRow = mColumns[iCol].mMaxGemHeight;
                        int idealRow = baseColumnRow + iFreeFallingIndex;

                        if (mFreeFallingGems[iCol][iFreeFallingIndex].mPoint.Y <= idealRow)
                        {
                            if (iFreeFallingIndex == 0)
                            {
                                // A landing row at or past mValidRowCount means the stack is full,
                                // and ManaOverflow is called instead of placing the gem.
                                if (idealRow >= mValidRowCount)
                                {
                                    ManaOverflow();
                                }
                                else
                                {
                                    mFreeFallingGems[iCol][iFreeFallingIndex].mPoint.Y = idealRow;
                                    AddGem(mFreeFallingGems[iCol][iFreeFallingIndex]);
                                    mFreeFallingGems[iCol].RemoveAt(iFreeFallingIndex);
                                }
                            }
                            else
                            {
                                // A gem that reached its slot while one ahead of it in the list is
                                // still falling waits in place.
                                ++iFreeFallingIndex;
                            }
                        }
                        else
                        {
                            // Still above its slot: moves by mFreeFallingVelocity times dt and
                            // recomputes its row from the new position.
                            mFreeFallingGems[iCol][iFreeFallingIndex].mBlendedPosition.Y += mFreeFallingVelocity * dt;
                            mFreeFallingGems[iCol][iFreeFallingIndex].mPoint.Y = GetCoordinatesFromPosition(
                                    ref mFreeFallingGems[iCol][iFreeFallingIndex].mBlendedPosition).Y;
                            ++iFreeFallingIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a connected group for each just-placed gem that has a same-typed neighbour,
        /// skipping points already inside a group so two new gems in one region give a single
        /// entry, then forgets the placed points.
        /// </summary>
        private void CheckCombination()
        {
            for (int i = 0; i < mJustAddedPoints.Count; ++i)
            {
                bool mObneBexisAdded = false;
                for (int j = 0; j < mCombinations.Count; ++j)
                {
                    if (mCombinations[j].Contains(mJustAddedPoints[i]))
                    {
                        mObneBexisAdded = true;
                        break;
                    }
                }
                if (!mObneBexisAdded && HasPair(mJustAddedPoints[i]))
                {
                    List<Point> combPointList = new List<Point>();
                    combPointList.Add(mJustAddedPoints[i]);
                    TGem iGem = mColumns[mJustAddedPoints[i].X].GetGem(mJustAddedPoints[i].Y);
                    TGemType iGemType = iGem.GemType;

                    // Flood fill starts sideways, then vertically. Example: a new gem at (2,0)
                    // beside same-typed gems at (3,0), (3,1), (3,2): the rightward call adds
                    // (3,0), its vertical branch adds (3,1) and (3,2), giving four points.
                    if (mJustAddedPoints[i].X < mColumnCount - 1)
                    {
                        EstimateCombinations(ref combPointList, new Point(mJustAddedPoints[i].X + 1, mJustAddedPoints[i].Y), iGemType, false); // to right
                    }
                    if (mJustAddedPoints[i].X > 0)
                    {
                        EstimateCombinations(ref combPointList, new Point(mJustAddedPoints[i].X - 1, mJustAddedPoints[i].Y), iGemType, true); // to left
                    }
                    if (i < mJustAddedPoints.Count)
                    {
                        if (mJustAddedPoints[i].Y > 0)
                        {
                            EstimateCombinationsVertical(ref combPointList, new Point(mJustAddedPoints[i].X, mJustAddedPoints[i].Y - 1), iGemType, true); // to top
                        }
                        if (mJustAddedPoints[i].Y < mValidRowCount)
                        {
                            EstimateCombinationsVertical(ref combPointList, new Point(mJustAddedPoints[i].X, mJustAddedPoints[i].Y + 1), iGemType, false); // to bottom
                        }
                    }

                    // Lone gems are not stored; groups of two or three are stored but not cleared.
                    if (combPointList.Count > 1)
                    {
                        mCombinations.Add(combPointList);
                    }
                }
            }
            // Each placed point is examined once.
            mJustAddedPoints.Clear();
        }

        /// <summary>
        /// Cheap test whether any of the four neighbours shares the type, so a gem with none skips
        /// the flood fill; edges are tested first so no index leaves the grid.
        /// </summary>
        private bool HasPair(Point point)
        {
            TGemType gemTypeToFind = mColumns[point.X].GetGem(point.Y).GemType;
            if (point.X > 0 && mColumns[point.X - 1].GetGem(point.Y).GemType == gemTypeToFind)
            {
                return true;
            }
            if (point.X < mColumnCount - 1 && mColumns[point.X + 1].GetGem(point.Y).GemType == gemTypeToFind)
            {
                return true;
            }
            if (point.Y > 0 && mColumns[point.X].GetGem(point.Y - 1).GemType == gemTypeToFind)
            {
                return true;
            }
            if (point.Y < mValidRowCount - 1 && mColumns[point.X].GetGem(point.Y + 1).GemType == gemTypeToFind)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a same-typed point not yet listed, keeps going the same horizontal way and branches
        /// both ways vertically. With its vertical counterpart it reaches every same-typed cell
        /// 4-connected to the start: each skips only the neighbour it came from, which is already
        /// listed, and the Contains test ends cycles.
        /// </summary>
        private void EstimateCombinations(ref List<Point> pointList, Point point, TGemType gemType, bool isToLeft)
        {
            if (mColumns[point.X].GetGem(point.Y).GemType == gemType &&
                !pointList.Contains(point))
            {
                pointList.Add(point);

                Point iNextPoint = point;
                if (isToLeft)
                {
                    iNextPoint.X--;
                }
                else
                {
                    iNextPoint.X++;
                }

                if (iNextPoint.X >= 0 && iNextPoint.X < mColumnCount)
                {
                    EstimateCombinations(ref pointList, iNextPoint, gemType, isToLeft);
                }

                if (point.Y > 0)
                {
                    EstimateCombinationsVertical(ref pointList, new Point(point.X, point.Y - 1), gemType, true); // to top
                }
                if (point.Y < mValidRowCount - 1)
                {
                    EstimateCombinationsVertical(ref pointList, new Point(point.X, point.Y + 1), gemType, false); // to bottom
                }
            }
        }

        /// <summary>
        /// Follows the column one row at a time in the given direction and branches left and right
        /// from each added point.
        /// </summary>
        private void EstimateCombinationsVertical(ref List<Point> pointList, Point point, TGemType gemType, bool isToBottom)
        {
            if (mColumns[point.X].GetGem(point.Y).GemType == gemType &&
                !pointList.Contains(point))
            {
                pointList.Add(point);

                Point iNextPoint = point;
                // isToBottom true walks toward lower row indices.
                if (isToBottom)
                {
                    iNextPoint.Y--;
                }
                else
                {
                    iNextPoint.Y++;
                }

                if (iNextPoint.Y >= 0 && iNextPoint.Y < mRowCount)
                {
                    EstimateCombinationsVertical(ref pointList, iNextPoint, gemType, isToBottom);
                }

                if (point.X > 0)
                {
                    EstimateCombinations(ref pointList, new Point(point.X - 1, point.Y), gemType, true); // to left
                }
                if (point.X < mColumnCount - 1)
                {
                    EstimateCombinations(ref pointList, new Point(point.X + 1, point.Y), gemType, false); // to right
                }
            }
        }

        /// <summary>
        /// Clears each group of at least four and detaches the gems above each cleared cell; the
        /// whole list is emptied at the end.
        /// </summary>
        private void EliminateCombinations()
        {
            // Chain weight 1.2 to the power mComboCount minus one: 1 for the first clear, 1.2 for
            // the second, 1.44 for the third.
            float magnification = (float)System.Math.Pow(1.2f, mComboCount - 1);
            for (int i = 0; i < mCombinations.Count; ++i)
            {
                if (mCombinations[i].Count >= sMinNumberToEliminate)
                {
                    for (int j = 0; j < mCombinations[i].Count; ++j)
                    {
                        Point point = mCombinations[i][j];
                        TGem iGem = mColumns[point.X].GetGem(point.Y);
                        

                        Vector2 iPosition = mColumns[point.X].GetGem(point.Y).mBlendedPosition;
                        TGemType iGemType = mColumns[point.X].GetGem(point.Y).GemType;
                        if (iGemType != TGemType.None)
                        {
                            // Add diminishing effect.
                            Vector3 emitPoint = new Vector3(iPosition.X + 10.0f, -(iPosition.Y + 10.0f), 0.0f);
                            // Emitters are indexed by type value minus one; the burst is offset by
                            // 10 on each axis and its Y is negated.
                            mParticleEmitters[(int)iGemType - 1].AddEmitPoint(emitPoint);
                        }
                        iGem.SetState(TGemState.Diminishing);

                        // While set, this flag keeps Update from matching or spawning.
                        mIsUpdating = true;
                        // Each cleared gem adds the chain weight to its type's tally.
                        mGemsCount[(int)mColumns[point.X].GetGem(point.Y).GemType] += magnification;
                        // The lowest cleared row in a column becomes its new height.
                        mColumns[point.X].mMaxGemHeight = System.Math.Min(mColumns[point.X].mMaxGemHeight, point.Y);

                        if (point.Y < mValidRowCount - 1)
                        {
                            // Scans upward: gems being cleared are skipped, a None cell ends the
                            // scan, and any other gem not in a clearing group has its slot emptied
                            // and a copy queued to fall from its current spot.
                            for (int y = point.Y + 1; y < mValidRowCount; y++)
                            {
                                TGem iGemOnTop = mColumns[point.X].GetGem(y);
                                TGemType iTypeOnTop = mColumns[point.X].GetGem(y).GemType;
                                if (iTypeOnTop != TGemType.None && iGemOnTop.State != TGemState.Diminishing)
                                {
                                    Point iTargetPoint = new Point(point.X, y);

                                    // Without this test, a gem above that belongs to a group not
                                    // yet processed, and so not yet Diminishing, would be detached
                                    // instead of cleared.
                                    bool hasCombinedPoint = false;
                                    for (int k = 0; k < mCombinations.Count; ++k)
                                    {
                                        if (mCombinations[k].Count >= sMinNumberToEliminate &&
                                            mCombinations[k].Contains(iTargetPoint))
                                        {
                                            hasCombinedPoint = true;
                                            break;
                                        }
                                    }
                                    if (!hasCombinedPoint)
                                    {
                                        // Emptying the slot also keeps a later scan of the same
                                        // column from queuing this gem twice, since that scan
                                        // stops at the None cell.
                                        mColumns[point.X].GetGem(y).GemType = TGemType.None;
                                        AddFreeFallingGem(point.X, new TGem(iTypeOnTop,
                                            GetPositionFromGridCoordinates(ref iTargetPoint), iTargetPoint));
                                    }
                                }
                                else if (iTypeOnTop == TGemType.None)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Also drops groups of two or three, so the next CheckCombination call from Update
            // starts from an empty list.
            mCombinations.Clear();
        }
    };

} // namespace
