/*
 * Drives a computer-controlled player each frame. When the player's grid has settled and no column
 * is chosen yet, it scores the columns against the falling gem group, picks a target column and
 * height, works out a rotation count and rolls whether to fast-fall. The group is then steered
 * left or right, one pending rotation is issued per frame, and it is dropped fast once lined up.
 * While the grid is resolving, the target is cleared so a fresh one is computed for the next
 * group. Separately, a level-dependent countdown periodically retargets an opposing player and may
 * spend mana on seal or de-seal skills.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace ObneBex.Game
{
    public class TAIController
    {
        private TPlayer mPlayer;
        private TLevel mLevel;

        /// <summary>
        /// True once a target column has been chosen for the current falling group; Update clears
        /// it whenever the grid is updating or has free-falling gems, which forces a new choice
        /// after the group lands.
        /// </summary>
        private bool mHasConfirmColumn;

        private int mTargetColumn;
        private int mTargetHeight;
        /// <summary>
        /// Pending rotations: positive values are clockwise turns and negative values
        /// counterclockwise. UpdateRotation spends one per call, and the steering code only
        /// fast-falls a group once this reaches zero.
        /// </summary>
        private int mRotateCount;
        private int mMaxMatchCount;
        /// <summary>
        /// Rolled once per target choice by UpdateWillFastFall; when false the group is steered but
        /// left to fall at normal speed.
        /// </summary>
        private bool mWillFastFall;

        /// <summary>
        /// Seconds between skill decisions, indexed by TLevel: Easy waits 5, Normal 2.5, Hard 1.2.
        /// </summary>
        private float[] sDecideSkillInterval = { 5.0f, 2.5f, 1.2f };
        /// <summary>
        /// Countdown toward the next skill decision; it starts at the Easy interval and is refilled
        /// from sDecideSkillInterval for the current level each time it runs out.
        /// </summary>
        private float mDecideSkillInterval = 5.0f;

        /// <summary>
        /// A skill is used only when NextDouble exceeds the entry for the level, so the chance of
        /// acting is one minus the value: 20% on Easy, 50% on Normal, 75% on Hard.
        /// </summary>
        private double[] sInvokeSkillProbability = { 0.8, 0.5, 0.25 };

        private float mAccumulatedTime;
        private System.Random mRandom;

        private UpdateFunction[] mLevelUpdateFunctions;
        /// <summary>
        /// Per-column scratch arrays for UpdateFastEat, sized to the column count in the
        /// constructor and reused on each call.
        /// </summary>
        private int[] mMarks, mHeights;

        public enum TLevel : int
        {
            Easy = 0,
            Normal,
            Hard,
            /// <summary>
            /// A count of levels rather than a level; it sizes the per-level delegate table.
            /// </summary>
            LevelCount
        }

        public enum TPlayStyle : int
        {
            FastEat = 0,
            Builder,
            HorizontalBuilder,
            StyleCount
        }

        public delegate void UpdateFunction();

        public TAIController(TPlayer player)
        {
            mPlayer = player;
            mLevel = TLevel.Easy;
            mTargetColumn = 0;
            // Starts at RowCount, the same value Update restores when it drops a target.
            mTargetHeight = mPlayer.Grid.RowCount;
            mRandom = new System.Random();
            // Handlers are indexed by TLevel, so the array length must equal LevelCount.
            mLevelUpdateFunctions = new UpdateFunction[(int)TLevel.LevelCount];
            mLevelUpdateFunctions[(int)TLevel.Easy] = UpdateEasy;
            mLevelUpdateFunctions[(int)TLevel.Normal] = UpdateNormal;
            mLevelUpdateFunctions[(int)TLevel.Hard] = UpdateHard;

            mMarks = new int[mPlayer.Grid.ColumnCount];
            mHeights = new int[mPlayer.Grid.ColumnCount];
        }

        /// <summary>
        /// Order matters: the target is chosen first so steering can use it in the same frame,
        /// while rotation and skills run whether or not the grid is settled.
        /// </summary>
        public void Update(float dt)
        {
            if (mPlayer.IsDead)
                return;

            mAccumulatedTime += dt;
            // A new target is picked only while the grid is idle and none is held, so it is
            // computed once per falling group.
            if (!mHasConfirmColumn && (!mPlayer.Grid.IsUpdating) && (!mPlayer.Grid.HasFreeFallingGems))
            {
                UpdateBuilder();
            }


            if (!mPlayer.Grid.IsUpdating && (!mPlayer.Grid.HasFreeFallingGems))
            {
                UpdateByLevel();
            }
            else
            {
                // While the grid is resolving, drop the target so the next idle frame runs
                // UpdateBuilder for the new group.
                mHasConfirmColumn = false;
                mTargetColumn = 0;
                mTargetHeight = mPlayer.Grid.RowCount;
            }

            UpdateRotation();
            UpdateSkill(dt);
        }

        /// <summary>
        /// Issues at most one rotation request per frame and moves mRotateCount one step toward
        /// zero; e.g. a count of -2 sets IsRotateCCW on two consecutive frames.
        /// </summary>
        private void UpdateRotation()
        {
            if (mRotateCount > 0)
            {
                mPlayer.Grid.FallingGemGroup.IsRotateCW = true;
                mRotateCount--;
            }
            else if (mRotateCount < 0)
            {
                mPlayer.Grid.FallingGemGroup.IsRotateCCW = true;
                mRotateCount++;
            }
        }

        private void UpdateSkill(float dt)
        {
            mDecideSkillInterval -= dt;
            if (mDecideSkillInterval < 0.0f)
            {
                // Refilled from the current level, so a Level change only takes effect after the
                // running countdown expires.
                mDecideSkillInterval = sDecideSkillInterval[(int)Level];

                UpdateTarget();

                if (mPlayer.ManaLevel > 0)
                {
                    if (mRandom.NextDouble() > sInvokeSkillProbability[(int)Level])
                    {
                        // Above sealed level 5 the skill goes to DeSeal; otherwise it seals the
                        // current target.
                        if (mPlayer.Grid.SealedLevel > 5)
                        {
                            mPlayer.DeSeal();
                        }
                        else
                        {
                            mPlayer.SealTarget();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at the first two players of the current target's team. The first is targeted
        /// if it outscores the second and is alive, otherwise the second is targeted if alive, so a
        /// score tie goes to the second. Nothing happens when there is no target or the team has
        /// fewer than two players.
        /// </summary>
        private void UpdateTarget()
        {
            if (mPlayer.TargetPlayer != null)
            {

                List<TPlayer> fellowPlayers = mPlayer.World.GetPlayers(mPlayer.TargetPlayer.TeamID);
                if (fellowPlayers.Count > 1)
                {
                    if ((fellowPlayers[0].Score > fellowPlayers[1].Score) && (!fellowPlayers[0].IsDead))
                    {
                        if (mPlayer.TargetPlayer != fellowPlayers[0])
                            mPlayer.SetTargetPlayer(fellowPlayers[0]); 
                    }
                    else
                    {
                        if ((mPlayer.TargetPlayer != fellowPlayers[1]) && (!fellowPlayers[1].IsDead))
                            mPlayer.SetTargetPlayer(fellowPlayers[1]);                                                              
                    }
                }
            }
        }

        /// <summary>
        /// Steers like UpdateByLevel but treats every group as a fast-fall group, with no
        /// mWillFastFall roll.
        /// </summary>
        private void UpdateEasy()
        {
            TGrid grid = mPlayer.Grid;

            if (!mHasConfirmColumn)
                return;

            int leftMostColumn = grid.FallingGemGroup.Gems[0].mPoint.X;

            if (leftMostColumn != mTargetColumn)
            {
                // 暫停fast falling
                mPlayer.Grid.FallingGemGroup.IsFastFalling = false;

                if (mTargetColumn < leftMostColumn)
                {
                    // 向左
                    mPlayer.Grid.FallingGemGroup.IsMovingLeft = true;
                    for (int i = 0; i < grid.FallingGemGroup.Gems.Length; ++i)
                    {
                        if (grid.FallingGemGroup.Gems[i].GemType == TGemType.None)
                            continue;

                        Point point = grid.FallingGemGroup.Gems[i].mPoint;
                        if ((point.X == 0) ||
                            ((point.Y < grid.ValidRowCount) &&
                            (grid.Columns[point.X - 1].GetGem(point.Y).GemType != TGemType.None) &&
                            (mRotateCount == 0)))
                        {
                            mPlayer.Grid.FallingGemGroup.IsFastFalling = true;
                        }
                    }
                }
                else
                {
                    // 向右
                    mPlayer.Grid.FallingGemGroup.IsMovingRight = true;
                    for (int i = 0; i < grid.FallingGemGroup.Gems.Length; ++i)
                    {
                        if (grid.FallingGemGroup.Gems[i].GemType == TGemType.None)
                            continue;

                        Point point = grid.FallingGemGroup.Gems[i].mPoint;
                        if ((point.X == grid.ColumnCount - 1) ||
                            ((point.Y < grid.ValidRowCount) &&
                            (grid.Columns[point.X + 1].GetGem(point.Y).GemType != TGemType.None) &&
                            (mRotateCount == 0)))
                        {
                            mPlayer.Grid.FallingGemGroup.IsFastFalling = true;
                        }
                    }
                }
            }
            else
            {
                // 別再向左/右移動
                mPlayer.Grid.FallingGemGroup.IsMovingLeft = false;
                mPlayer.Grid.FallingGemGroup.IsMovingRight = false;

                if (mRotateCount == 0)
                {
                    mPlayer.Grid.FallingGemGroup.IsFastFalling = true;
                }
            }
        }

        private void UpdateNormal()
        {

        }

        private void UpdateHard()
        {

        }


        /// <summary>
        /// Moves the group toward mTargetColumn by setting the move flags, comparing the column of
        /// Gems[0] with the target. Fast fall is switched off while moving, and is switched back on
        /// when mWillFastFall holds and either the group is lined up with no rotations pending or
        /// its sideways movement is blocked.
        /// </summary>
        private void UpdateByLevel()
        {
            TGrid grid = mPlayer.Grid;

            if (!mHasConfirmColumn)
                return;

            int leftMostColumn = grid.FallingGemGroup.Gems[0].mPoint.X;

            if (leftMostColumn != mTargetColumn)
            {
                // 暫停fast falling
                mPlayer.Grid.FallingGemGroup.IsFastFalling = false;

                if (mTargetColumn < leftMostColumn)
                {
                    // 向左
                    mPlayer.Grid.FallingGemGroup.IsMovingLeft = true;
                    if (mWillFastFall)
                    {
                        for (int i = 0; i < grid.FallingGemGroup.Gems.Length; ++i)
                        {
                            if (grid.FallingGemGroup.Gems[i].GemType == TGemType.None)
                                continue;

                            Point point = grid.FallingGemGroup.Gems[i].mPoint;
                            // A gem is blocked when it sits in column 0 or the cell to its left,
                            // inside the valid rows, is occupied; with no rotation left the group
                            // is then dropped where it is. One blocked gem is enough, since the
                            // loop never clears the flag.
                            if ((point.X == 0) ||
                                ((point.Y < grid.ValidRowCount) &&
                                (grid.Columns[point.X - 1].GetGem(point.Y).GemType != TGemType.None) &&
                                (mRotateCount == 0)))
                            {
                                mPlayer.Grid.FallingGemGroup.IsFastFalling = true;
                            }
                        }
                    }
                }
                else
                {
                    // 向右
                    mPlayer.Grid.FallingGemGroup.IsMovingRight = true;
                    if (mWillFastFall)
                    {
                        for (int i = 0; i < grid.FallingGemGroup.Gems.Length; ++i)
                        {
                            if (grid.FallingGemGroup.Gems[i].GemType == TGemType.None)
                                continue;

                            Point point = grid.FallingGemGroup.Gems[i].mPoint;
                            // Mirror of the left check, using the last column and the cell to the
                            // right.
                            if ((point.X == grid.ColumnCount - 1) ||
                                ((point.Y < grid.ValidRowCount) &&
                                (grid.Columns[point.X + 1].GetGem(point.Y).GemType != TGemType.None) &&
                                (mRotateCount == 0)))
                            {
                                mPlayer.Grid.FallingGemGroup.IsFastFalling = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // 別再向左/右移動
                mPlayer.Grid.FallingGemGroup.IsMovingLeft = false;
                mPlayer.Grid.FallingGemGroup.IsMovingRight = false;

                // Lined up: wait until every pending rotation has been issued before dropping
                // fast.
                if (mRotateCount == 0 && mWillFastFall)
                {
                    mPlayer.Grid.FallingGemGroup.IsFastFalling = true;
                }
            }
        }

        /// <summary>
        /// Fast falling is chosen when NextDouble exceeds p, so the chance is 90% on Hard, 60% on
        /// Normal and 30% on Easy.
        /// </summary>
        private void UpdateWillFastFall()
        {
            mWillFastFall = false;
            double p = 0.0;
            if (mLevel == TLevel.Hard) p = 0.1;
            else if (mLevel == TLevel.Normal) p = 0.4;
            else p = 0.7;

            if (mRandom.NextDouble() > p)
            {
                mWillFastFall = true;
            }
        }

        /// <summary>
        /// Scores each column by how many group gems match the column's top gem, the cell above the
        /// landing spot and the cells beside it at the landing height. It then aims at the best
        /// column, or on a coin flip at the runner-up when that column is lower.
        /// </summary>
        private void UpdateFastEat()
        {
            TGrid grid = mPlayer.Grid;
            TColumn[] columns = grid.Columns;

            for (int i = 0; i < mMarks.Length; ++i)
                mMarks[i] = 0;
            for (int i = 0; i < columns.Length; ++i)
            {
                mHeights[i] = columns[i].mMaxGemHeight;

                if (mHeights[i] > 0)
                {
                    mMarks[i] += GetMatchCount(grid.FallingGemGroup, columns[i].GetGem(mHeights[i] - 1).GemType);
                }
                if (mHeights[i] < grid.ValidRowCount)
                {
                    mMarks[i] += GetMatchCount(grid.FallingGemGroup, columns[i].GetGem(mHeights[i] + 1).GemType);
                }
                if ((i > 0) && (mHeights[i] < grid.ValidRowCount))
                {
                    mMarks[i] += GetMatchCount(grid.FallingGemGroup, columns[i - 1].GetGem(mHeights[i]).GemType);
                }
                if ((i < grid.ColumnCount - 1) && (mHeights[i] < grid.ValidRowCount))
                {
                    mMarks[i] += GetMatchCount(grid.FallingGemGroup, columns[i + 1].GetGem(mHeights[i]).GemType);
                }
            }

            // Choose target
            int[] sortedMarks = (int[])mMarks.Clone();
            // Array.IndexOf returns the first column holding a score, so equal scores resolve to
            // the leftmost column and both picks can be the same; e.g. marks {2,0,2} sort to
            // {0,2,2} and give column 0 twice. At least two columns are needed.
            System.Array.Sort(sortedMarks);
            int targetColumn1 = System.Array.IndexOf(mMarks, sortedMarks[sortedMarks.Length - 1]);
            int targetColumn2 = System.Array.IndexOf(mMarks, sortedMarks[sortedMarks.Length - 2]);

            mTargetColumn = targetColumn1;
            mTargetHeight = mHeights[targetColumn1];

            // The runner-up is only considered when it lands strictly lower.
            if (mHeights[targetColumn2] < mHeights[targetColumn1])
            {
                if (mRandom.NextDouble() > 0.5)
                {
                    mTargetColumn = targetColumn2;
                    mTargetHeight = mHeights[targetColumn2];
                }
            }

            EstimateRotation();

            mHasConfirmColumn = true;
        }

        /// <summary>
        /// Finds two candidates: the lowest column (leftmost on ties), and the column whose landing
        /// cell has the most neighbours matching either of the first two group gems (first column
        /// wins ties). The lowest column is used only when the matching one lands more than 3 rows
        /// higher; e.g. lowest row 1 against matching row 6 gives 5 &gt; 3 and picks the lowest,
        /// while matching row 3 gives 2 and keeps the matching column.
        /// </summary>
        private void UpdateBuilder()
        {
            TGrid grid = mPlayer.Grid;
            TColumn[] columns = grid.Columns;
            TGemGroup gemGroup = grid.FallingGemGroup;

            // From left to right, find the lowest column
            int targetColumn = 0, targetRow = grid.RowCount;
            // targetAdjacentRow starts at RowCount, so when no column matches, the lowest column
            // is used unless it lies within 3 rows of RowCount.
            int maxSameCount = 0, targetAdjacentColumn = 0, targetAdjacentRow = grid.RowCount;


            for (int i = 0; i < columns.Length; ++i)
            {
                int height = columns[i].mMaxGemHeight;

                // 觀察四相鄰處有無相同顏色寶石
                int sameCount = 0;
                TGemType type = TGemType.None;
                if (height > 0)
                {
                    type = columns[i].GetGem(height - 1).GemType;
                    if ((type == gemGroup.Gems[0].GemType) ||
                        (type == gemGroup.Gems[1].GemType))
                        ++sameCount;
                }

                if (i > 0)
                {
                    // Beside the column, rows height-1, height and height+1 are read, and only
                    // while height is inside the valid rows.
                    if (height < grid.ValidRowCount)
                    {
                        type = columns[i - 1].GetGem(height).GemType;
                        if ((type == gemGroup.Gems[0].GemType) ||
                            (type == gemGroup.Gems[1].GemType))
                            ++sameCount;

                        type = columns[i - 1].GetGem(height + 1).GemType;
                        if ((type == gemGroup.Gems[0].GemType) ||
                            (type == gemGroup.Gems[1].GemType))
                            ++sameCount;

                        if (height > 0)
                        {
                            type = columns[i - 1].GetGem(height - 1).GemType;
                            if ((type == gemGroup.Gems[0].GemType) ||
                                (type == gemGroup.Gems[1].GemType))
                                ++sameCount;
                        }
                    }
                }
                if (i < grid.ColumnCount - 1)
                {
                    if (height < grid.ValidRowCount)
                    {
                        type = columns[i + 1].GetGem(height).GemType;
                        if ((type == gemGroup.Gems[0].GemType) ||
                            (type == gemGroup.Gems[1].GemType))
                            ++sameCount;

                        type = columns[i + 1].GetGem(height + 1).GemType;
                        if ((type == gemGroup.Gems[0].GemType) ||
                            (type == gemGroup.Gems[1].GemType))
                            ++sameCount;

                         if (height > 0)
                        {
                            type = columns[i + 1].GetGem(height - 1).GemType;
                            if ((type == gemGroup.Gems[0].GemType) ||
                                (type == gemGroup.Gems[1].GemType))
                                ++sameCount;
                        }
                    }
                }

                // 選出哪個column ?
                if (sameCount > maxSameCount)
                {
                    targetAdjacentColumn = i;
                    targetAdjacentRow = height;
                    maxSameCount = sameCount;
                }

                if (height < targetRow)
                {
                    targetColumn = i;
                    targetRow = height;
                }
            }

            if (targetAdjacentRow - targetRow > 3)
            {
                mTargetColumn = targetColumn;
                mTargetHeight = targetRow;
            }
            else
            {
                mTargetColumn = targetAdjacentColumn;
                mTargetHeight = targetAdjacentRow;                
            }


            // 估計如何旋轉 falling gem group
            EstimateRotation();

            // Rolled after the target and rotation are set; steering reads all three.
            UpdateWillFastFall();

            mHasConfirmColumn = true;
        }

        /// <summary>
        /// Picks a target by neighbours matching Gems[1], then by Gems[0]. In each pass a column
        /// replaces the current pick only if its match count is at least as high and its landing
        /// row strictly lower, so later, lower columns win ties. The Gems[0] pick wins, with two
        /// rotations, if it matches at least as many and lands lower; with no matches at all the
        /// lowest column is used. If Gems[1] is None it returns right after confirming, keeping the
        /// old target.
        /// </summary>
        private void UpdateEater()
        {
            TGrid grid = mPlayer.Grid;
            TColumn[] columns = grid.Columns;
            mHasConfirmColumn = true;
            mMaxMatchCount = 0;

            // 先看看左邊寶石與column最上方寶石相同的column
            TGemType gemType = grid.FallingGemGroup.Gems[1].GemType;
            if (gemType == TGemType.None)
                return;
            
            int maxSimilarGems = 0;
            int targetColumn = 0;
            int targetMaxRow = grid.ValidRowCount;
            for (int i = 0; i < columns.Length; ++i)
            {
                int similarGems = GetMatchCount(new Point(i, columns[i].mMaxGemHeight), gemType);
                // The best row starts at ValidRowCount, so a column whose height has reached
                // ValidRowCount can never be picked.
                if ((similarGems >= maxSimilarGems) && (columns[i].mMaxGemHeight < targetMaxRow))
                {
                    maxSimilarGems = similarGems;
                    targetColumn = i;
                    targetMaxRow = columns[i].mMaxGemHeight;
                }
            }

            mTargetColumn = targetColumn;
            mTargetHeight = targetMaxRow;
            mMaxMatchCount = maxSimilarGems;

            // 如果有三連寶石，更改旋轉方向
            if (grid.FallingGemGroup.Gems[2].GemType != TGemType.None)
            {
                // For a three-gem group, column 0 gets one clockwise turn and the last column one
                // counterclockwise; EstimateRotation may still replace this.
                if (mTargetColumn == 0)
                    mRotateCount = 1;
                else if (mTargetColumn == grid.ColumnCount - 1)
                    mRotateCount = -1;
            }

            TGemType upperGemType = grid.FallingGemGroup.Gems[0].GemType;
            int upperGemsMatchCount = 0;
            int upperTargetColumn = 0;
            int upperTargetMaxRow = grid.ValidRowCount;
            for (int i = 0; i < columns.Length; ++i)
            {
                int similarGems = GetMatchCount(new Point(i, columns[i].mMaxGemHeight), upperGemType);
                {
                    if ((similarGems >= upperGemsMatchCount) && (columns[i].mMaxGemHeight < upperTargetMaxRow))
                    {
                        upperGemsMatchCount = similarGems;
                        upperTargetColumn = i;
                        upperTargetMaxRow = columns[i].mMaxGemHeight;
                    }
                }
            }

            if ((upperGemsMatchCount >= mMaxMatchCount) && (upperTargetMaxRow < mTargetHeight))
            {
                mTargetColumn = upperTargetColumn;
                mTargetHeight = upperTargetMaxRow;
                mMaxMatchCount = upperGemsMatchCount;
                mRotateCount = 2;// 旋轉兩次
            }

            // No match in either pass: fall back to the lowest column, the leftmost on ties.
            if (mMaxMatchCount == 0)
            {
                int min = grid.ValidRowCount, pos = 0;
                for (int i = 0; i < columns.Length; ++i)
                {
                    if (min > columns[i].mMaxGemHeight)
                    {
                        pos = i;
                        min = columns[i].mMaxGemHeight;
                    }
                }
                mTargetColumn = pos;
                mTargetHeight = min;
            }

            // 估計如何旋轉 falling gem group
            EstimateRotation();

        }

      

        // point上下左右有 GemType 則matchCount++
        private int GetMatchCount(Point point, TGemType gemType)
        {
            // Walks left and right along row point.Y while cells equal gemType, adding for each
            // matching cell the unbroken runs above and below it in that column, then adds the
            // unbroken run below point itself. Example: the left neighbour at row 3 matches, the
            // cell above it matches, and the next column left does not, so the left scan adds 2.
            TGrid grid = mPlayer.Grid;
            TColumn[] columns = grid.Columns;

            int matchCount = 0;
            if ((point.X > 0) && (point.Y < grid.ValidRowCount))
            {
                for (int i = point.X - 1; i >= 0; --i)
                {
                    if (columns[i].GetGem(point.Y).GemType != gemType)
                        break;

                    matchCount++;
                    if (point.Y < grid.ValidRowCount)
                        for (int j = point.Y + 1; j < grid.ValidRowCount; ++j)
                        {
                            if (columns[i].GetGem(j).GemType != gemType)
                                break;

                            matchCount++;
                        }

                    if (point.Y > 0)
                        for (int j = point.Y - 1; j >= 0; --j)
                        {
                            if (columns[i].GetGem(j).GemType != gemType)
                                break;

                            matchCount++;
                        }
                }
            }

            if ((point.X < grid.ColumnCount - 1) && (point.Y < grid.ValidRowCount))
            {
                for (int i = point.X + 1; i < grid.ColumnCount; ++i)
                {
                    if (columns[i].GetGem(point.Y).GemType != gemType)
                        break;

                    matchCount++;
                    if (point.Y < grid.ValidRowCount)
                        for (int j = point.Y + 1; j < grid.ValidRowCount; ++j)
                        {
                            if (columns[i].GetGem(j).GemType != gemType)
                                break;

                            matchCount++;
                        }

                    if (point.Y > 0)
                        for (int j = point.Y - 1; j >= 0; --j)
                        {
                            if (columns[i].GetGem(j).GemType != gemType)
                                break;

                            matchCount++;
                        }
                }
            }

            // The run below is counted even when point.Y equals ValidRowCount, where both sideways
            // scans are skipped.
            if (point.Y > 0)
                for (int i = point.Y - 1; i >= 0; --i)
                {
                    if (columns[point.X].GetGem(i).GemType != gemType)
                        break;

                    matchCount++;
                }

            return matchCount;
        }

        /// <summary>
        /// When the first two gems differ and the target row is valid, the count is rebuilt from
        /// neighbours matching Gems[0]: left neighbour -1, right +1 (both cancel to 0), and a match
        /// below overrides with 2 in columns 0 to 2 or -2 elsewhere. Nothing is counted if the cell
        /// above the landing spot already holds that type. When the first two gems are alike, any
        /// earlier count is kept.
        /// </summary>
        private void EstimateRotation()
        {
            TGrid grid = mPlayer.Grid;
            TColumn[] columns = grid.Columns;

            if ((grid.FallingGemGroup.Gems[0].GemType != grid.FallingGemGroup.Gems[1].GemType) && (mTargetHeight < grid.ValidRowCount))
            {
                TGemType lowerGemType = grid.FallingGemGroup.Gems[0].GemType;

                mRotateCount = 0;
                // 如果有三連寶石概率為零，不用旋轉
                if (columns[mTargetColumn].GetGem(mTargetHeight + 1).GemType != lowerGemType)
                {
                    // 左邊column有連相同寶石
                    if ((mTargetColumn > 0) && (columns[mTargetColumn - 1].GetGem(mTargetHeight).GemType == lowerGemType))
                        --mRotateCount;
                    // 右邊column有連相同寶石
                    if ((mTargetColumn < grid.ColumnCount - 1) && (columns[mTargetColumn + 1].GetGem(mTargetHeight).GemType == lowerGemType))
                        ++mRotateCount;
                    // below column有連相同寶石
                    if ((mTargetHeight > 0) && (columns[mTargetColumn].GetGem(mTargetHeight - 1).GemType == lowerGemType))
                    {
                        if (mTargetColumn < 3)
                            mRotateCount = 2;
                        else
                            mRotateCount = -2;
                    }
                }
            }


            // Three-gem groups with no other rotation get one turn: clockwise in columns 0 to 2,
            // counterclockwise from column 3.
            if ((mRotateCount == 0) && (grid.FallingGemGroup.Gems[2].GemType != TGemType.None))
            {
                if (mTargetColumn < 3)
                    mRotateCount = 1;
                else
                    mRotateCount = -1;
            }
        }

        private void UpdateHorizontalBuilder()
        {
            // Confirms without choosing, so the current target is kept.
            mHasConfirmColumn = true;
        }

        /// <summary>
        /// Counts the group's gems equal to gemType; empty slots count too when gemType is None.
        /// </summary>
        private int GetMatchCount(TGemGroup gemGroup, TGemType gemType)
        {
            int matchCount = 0;
            for (int i = 0; i < gemGroup.Gems.Length; ++i)
            {
                if (gemGroup.Gems[i].GemType == gemType)
                    matchCount++;
            }

            return matchCount;
        }

        #region GetMember||SetMember
        public bool HasConfirmColumn
        {
            get { return mHasConfirmColumn; }
        }

        public int TargetColumn
        {
            get { return mTargetColumn; }
        }

        public int MaxMatchCount
        {
            // Only written by UpdateEater.
            get { return mMaxMatchCount; }
        }

        /// <summary>
        /// A change alters the fast-fall odds at the next target choice; the skill interval follows
        /// once the current countdown expires.
        /// </summary>
        public TLevel Level
        {
            get { return mLevel; }
            set { mLevel = value; }
        }
        #endregion
    }
}
