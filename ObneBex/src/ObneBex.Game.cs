/*
 * Draws each player's board and status from one shared texture atlas through a SpriteBatch, and
 * tracks two-team match state. TGridRenderer takes a TPlayer and reads its grid's settled columns,
 * falling group, next-group preview, free-falling gems and sealed level, drawing each from atlas
 * source rectangles; it then draws the mana bar, level, score, win/lose banner and target marker.
 * TRect keeps a static table of atlas rectangles indexed by TRectType value, so enum order and
 * table order must agree. TWorld puts players into two teams, steps them with a pausable time
 * step, and sets the lose flags the renderer reads to pick a banner.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Burst.Graphics;

namespace ObneBex.Game {
    /// <summary>
    /// Turns a player's state into draw calls on the supplied SpriteBatch; it never calls Begin or
    /// End itself, so callers must have the batch open before calling Draw.
    /// </summary>
    public class TGridRenderer {
        /// <summary>
        /// Full-size 45x45 gem sprites for settled, falling and free-falling gems; mNextGemBounds
        /// holds the 32x32 versions used only for the next-group preview.
        /// </summary>
        private List<Rectangle> mGemBounds = new List<Rectangle>();
        private List<Rectangle> mNextGemBounds = new List<Rectangle>();

        /// <summary>
        /// Loads the "FakePlastic" sprite font through the content manager, so that asset must
        /// exist or construction fails. The remaining atlas rectangles are fixed here.
        /// </summary>
        public TGridRenderer(SpriteBatch spriteBatch, ContentManager contentManager, Texture2D gemsTexture) {
            mContentManager = contentManager;
            mGemsTexture = gemsTexture;
            mSpriteBatch = spriteBatch;
            mFont = contentManager.Load<SpriteFont>("FakePlastic");

            // Besides the background sprite, this 207-pixel width sets the mana bar's length and
            // the score's right edge, and the rectangle is reused as the dark overlay on a loss.
            mGridBackgroundBound = new Rectangle(2, 2, 207, 405);
            mGemsFrameBound = new Rectangle(183, 8, 125, 54);
            mElementCircleBound = new Rectangle(187, 112, 120, 60);
            mNextGemBound = new Rectangle(138, 0, 37, 244);

            // Index 0 is an empty rectangle so the list can be indexed directly by the TGemType
            // value; gems of the None type are skipped before drawing, and the order of the four
            // entries after it must follow the TGemType order.
            mGemBounds.Add(new Rectangle());
            mGemBounds.Add(new Rectangle(321, 614, 45, 45));
            mGemBounds.Add(new Rectangle(431, 614, 45, 45));
            mGemBounds.Add(new Rectangle(374, 614, 45, 45));
            mGemBounds.Add(new Rectangle(487, 614, 45, 45));

            // Same layout as mGemBounds: the slot at index 0 keeps the next-gem list aligned with
            // TGemType values.
            mNextGemBounds.Add(new Rectangle());
            mNextGemBounds.Add(new Rectangle(350, 668, 32, 32));
            mNextGemBounds.Add(new Rectangle(429, 668, 32, 32));
            mNextGemBounds.Add(new Rectangle(388, 668, 32, 32));
            mNextGemBounds.Add(new Rectangle(468, 668, 32, 32));

            // Five zero vectors, reachable only through GemsInfoOffset.
            mGemsInfoOffset = new Vector2[5];

            // Bar frame pieces as DrawPlayerInfo uses them: [0] is the left cap, [1] is stretched
            // across the bar's middle, [2] is the right cap.
            mHPFrameBounds = new Rectangle[] { new Rectangle(445, 513, 33, 21), new Rectangle(312, 513, 33, 21), new Rectangle(350, 513, 33, 21) };
            // Normal bar fill; mRedBarBound replaces it once the mana level reaches the maximum.
            mHPBound = new Rectangle(269, 513, 33, 21);
            mRedBarBound = new Rectangle(396, 513, 33, 21);

            // Same rectangles as the AButton to YButton entries of TRect.sRects.
            mGamePadButtonBounds = new Rectangle[] { new Rectangle(511, 409, 33, 33), new Rectangle(547, 409, 33, 33), new Rectangle(511, 443, 33, 33), new Rectangle(547, 443, 33, 33) };
        }

        /// <summary>
        /// Draw order sets layering when the batch keeps call order: background and stone base,
        /// settled gems, falling group, preview, free-falling gems, seal stones, then info and
        /// target on top.
        /// </summary>
        public void Draw(TPlayer player) {
            TGrid grid = player.Grid;

            //grid backgound
            int topPadding = 3;
            // The background's top edge sits 3 px below the grid's MiddleTop.Y; the stone strip on
            // the next line uses the same padding at LeftBottom.Y.
            mSpriteBatch.Draw(mGemsTexture, new Vector2(grid.LeftBottom.X, grid.MiddleTop.Y + topPadding), mGridBackgroundBound, Color.White);

            mSpriteBatch.Draw(mGemsTexture, new Vector2(grid.LeftBottom.X + 2, grid.LeftBottom.Y + topPadding), TRect.sRects[(int)TRect.TRectType.Stone], Color.White);

            //grid
            TColumn[] columns = grid.Columns;
            // Only rows below ValidRowCount are drawn from the columns; gems in higher rows are
            // never drawn here.
            for (int i = 0; i < grid.ColumnCount; ++i) {
                for (int j = 0; j < grid.ValidRowCount; ++j) {
                    TGem gem = columns[i].GetGem(j);

                    if (gem.GemType != TGemType.None) {
                        int index = (int)gem.GemType;

                        // At SizeRatio 1 the gem is drawn 45x45 at its blended position plus
                        // offset. At 1.2 it becomes 54x54 and the corner moves up and left by 0.2
                        // × sGemExtent on each axis, so growth is not all toward the right and
                        // bottom.
                        Rectangle destination = new Rectangle((int)(gem.mBlendedPosition.X + gem.PositionOffset.X - (gem.SizeRatio - 1) * TGrid.sGemExtent), (int)(gem.mBlendedPosition.Y + gem.PositionOffset.Y - (gem.SizeRatio - 1) * TGrid.sGemExtent), (int)(mGemBounds[index].Width * gem.SizeRatio), (int)(mGemBounds[index].Height * gem.SizeRatio));
                        mSpriteBatch.Draw(mGemsTexture, destination, mGemBounds[index], Color.White);
                    }
                }
            }

            // The falling group is drawn only while it is valid and the player is alive, so it
            // disappears at once on death.
            if (grid.FallingGemGroup.IsValid && !player.IsDead) {
                TGemGroup gemGroup = grid.FallingGemGroup;

                for (int i = 0; i < gemGroup.Gems.Length; ++i) {
                    if (gemGroup.Gems[i].GemType != TGemType.None) {
                        TGem gem = gemGroup.Gems[i];
                        int index = (int)gem.GemType;

                        Vector2 position = gem.mBlendedPosition;

                        // Unlike settled gems, a falling gem's blended position is shifted by one
                        // sGemExtent on both axes before it is drawn at 1:1 scale.
                        position.X -= TGrid.sGemExtent;
                        position.Y -= TGrid.sGemExtent;

                        // Gems in visible rows are drawn whole. Gems still above the grid are cut
                        // off so only the part below the top limit shows.
                        if (gem.mPoint.Y < grid.ValidRowCount) {
                            mSpriteBatch.Draw(mGemsTexture, position, mGemBounds[index], Color.White);
                        } else {
                            // top lies two extents above the grid top. Example: position.Y = top +
                            // 10 gives deltaHeight 10, so the source starts 35 px into the
                            // 45-pixel sprite (Y 649 for the first gem) with height 10. Its bottom
                            // 10 rows appear at MiddleTop.Y. The offset uses Width, which equals
                            // Height only because gem sprites are square.
                            float top = grid.MiddleTop.Y - TGrid.sGemExtent * 2;
                            if (position.Y > top) {
                                int deltaHeight = (int)(position.Y - top);
                                Rectangle destination = mGemBounds[index];
                                destination.Y += (destination.Width - deltaHeight);
                                destination.Height = deltaHeight;
                                mSpriteBatch.Draw(mGemsTexture, new Vector2(position.X, grid.MiddleTop.Y), destination, Color.White);
                            }
                        }
                    }
                }
            }

            //next gem
            TGemGroup nextGroup = grid.NextGemGroup;
            for (int i = 0; i < nextGroup.Gems.Length; ++i) {
                if (nextGroup.Gems[i].GemType != TGemType.None) {
                    int index = (int)(nextGroup.Gems[i].GemType);

                    mSpriteBatch.Draw(mGemsTexture, nextGroup.Gems[i].mBlendedPosition, mNextGemBounds[index], Color.White);
                }
            }

            // Free-falling gems are kept in one list per column. Only X is shifted by sGemExtent;
            // Y is used as stored.
            List<TGem>[] freeGems = grid.FreeFallingGems;
            for (int i = 0; i < freeGems.Length; ++i) {
                for (int j = 0; j < freeGems[i].Count; ++j) {
                    if (freeGems[i][j].GemType != TGemType.None) {
                        int index = (int)(freeGems[i][j].GemType);

                        Vector2 position = freeGems[i][j].mBlendedPosition;
                        position.X -= TGrid.sGemExtent;

                        mSpriteBatch.Draw(mGemsTexture, position, mGemBounds[index], Color.White);
                    }
                }
            }

            // SealedLevel -1 or below means no seal; level n stacks n+1 stones upward from
            // LeftBottom. With the 34-pixel stone and a 0.95 step, i=0 lands 27.3 px above
            // LeftBottom.Y and i=1 lands 59.6 px above, so the stones overlap slightly.
            if (grid.SealedLevel >= 0) {
                for (int i = 0; i <= grid.SealedLevel; ++i) {
                    mSpriteBatch.Draw(mGemsTexture, new Vector2(grid.LeftBottom.X + 2, grid.LeftBottom.Y - (i + 1) * TRect.sRects[(int)TRect.TRectType.Stone].Height * 0.95f + 5), TRect.sRects[(int)TRect.TRectType.Stone], Color.White);
                }
            }

            // Info and target markers are drawn last so they sit over the board and any loss
            // overlay from earlier calls.
            DrawPlayerInfo(player);

            DrawPlayerTarget(player);
        }

        public void DrawGemsInfo(TPlayer player) {
        }

        /// <summary>
        /// Lays out upward from the grid's top edge: mana bar, mana level row, score digits, then
        /// the Score label. The first time it runs it stores ManaBarCenter and LevelCenter on the
        /// player.
        /// </summary>
        public void DrawPlayerInfo(TPlayer player) {
            int spacePadding = 2;
            int bottom = player.Grid.MiddleTop.Y;

            //mana bar
            int bottomPadding = 5;
            // With the 5 px padding and the 21-pixel frame height, y becomes MiddleTop.Y - 26, the
            // frame's top edge.
            int y = bottom - bottomPadding;
            y -= mHPFrameBounds[0].Height;

            Vector2 leftTop = new Vector2(player.Grid.LeftBottom.X, y);
            // Integer division gives 33/2 = 16, so the middle starts at left + 15 and spans 207 -
            // 16 - 16 = 175 px, 21 px tall.
            Rectangle middleBound = new Rectangle((int)(leftTop.X + mHPFrameBounds[0].Width / 2 - 1), y, mGridBackgroundBound.Width - mHPFrameBounds[0].Width / 2 - mHPFrameBounds[2].Width / 2, mHPBound.Height);
            Rectangle manaBound = middleBound;
            // The fill width is 175 × ManaRatio truncated; a ratio of 0.5 gives 87 px.
            manaBound.Width = (int)(manaBound.Width * player.ManaRatio);
            if (player.ManaLevel >= TPlayer.sMaxManaLevel) {
                mSpriteBatch.Draw(mGemsTexture, manaBound, mRedBarBound, Color.White);
            } else {
                mSpriteBatch.Draw(mGemsTexture, manaBound, mHPBound, Color.White);
            }

            // The fill is drawn before the three frame pieces so the frame edges cover its ends.
            mSpriteBatch.Draw(mGemsTexture, new Vector2(leftTop.X, leftTop.Y), mHPFrameBounds[0], Color.White);
            mSpriteBatch.Draw(mGemsTexture, middleBound, mHPFrameBounds[1], Color.White);
            // The right cap's X is left + 125 + 16 + 33 = left + 174, taken from mGemsFrameBound's
            // width rather than the bar's.
            mSpriteBatch.Draw(mGemsTexture, new Vector2(leftTop.X + mGemsFrameBound.Width + mHPFrameBounds[0].Width / 2 + mHPFrameBounds[2].Width, y), mHPFrameBounds[2], Color.White);
            
            //level
            if (player.ManaBarCenter.LengthSquared() < 1) {
                player.ManaBarCenter = new Vector2(middleBound.X, middleBound.Y + middleBound.Height / 2);
            }
            // Moves up one digit height (30 px) for the row holding the Mana label and the level
            // number.
            y -= TRect.sRects[(int)TRect.TRectType.Zero].Height;
            leftTop = new Vector2(player.Grid.LeftBottom.X, y);
            mSpriteBatch.Draw(mGemsTexture, leftTop, TRect.sRects[(int)TRect.TRectType.Mana], Color.White);
            // The level number starts 20 px past the 132-pixel Mana label, and DrawNumber centres
            // its digits around that X.
            leftTop.X += TRect.sRects[(int)TRect.TRectType.Mana].Width + 20;
            DrawNumber(player.ManaLevel, leftTop);

            // Stores the centre of a digit cell at leftTop: +12 across and +15 down, from the
            // 25x30 digit sprite and integer division.
            if (player.LevelCenter.LengthSquared() < 1) {
                player.LevelCenter = new Vector2(leftTop.X + TRect.sRects[(int)TRect.TRectType.Zero].Width / 2, leftTop.Y + TRect.sRects[(int)TRect.TRectType.Zero].Height / 2);
            }

            leftTop = new Vector2(player.Grid.LeftBottom.X, y);
            // The score's last digit sits at left + 207 - 25 = left + 182. The row is one digit
            // height plus 2 px above the level row, and earlier digits extend leftward.
            DrawNumberRightAlign((long)player.Score, new Vector2(leftTop.X + mGridBackgroundBound.Width - TRect.sRects[(int)TRect.TRectType.Zero].Width, y - TRect.sRects[(int)TRect.TRectType.Zero].Height - spacePadding));

            y -= TRect.sRects[(int)TRect.TRectType.Zero].Height;

            mSpriteBatch.Draw(mGemsTexture, new Vector2(leftTop.X, y - TRect.sRects[(int)TRect.TRectType.Score].Height), TRect.sRects[(int)TRect.TRectType.Score], Color.White);

            // On a loss for the team or this player, the background rectangle is drawn in
            // translucent black 5 px in from the grid's corner. The Lose banner is centred
            // horizontally on MiddleTop.X and halfway down the background.
            if (player.World.IsTeamLose[player.TeamID] || player.IsDead) {
                mSpriteBatch.Draw(mGemsTexture, new Vector2(player.Grid.LeftBottom.X + bottomPadding, player.Grid.MiddleTop.Y + bottomPadding), mGridBackgroundBound, new Color(Color.Black, 0.8f));

                Vector2 center = new Vector2(player.Grid.MiddleTop.X, player.Grid.MiddleTop.Y + mGridBackgroundBound.Height / 2);
                Rectangle bound = TRect.sRects[(int)TRect.TRectType.Lose];
                mSpriteBatch.Draw(mGemsTexture, new Vector2(center.X - bound.Width / 2, center.Y - bound.Height / 2), bound, Color.White);
            } else {
                // The Win banner shows only once some team has lost and this player's team has
                // not. Teams 0 and 1 are indexed directly, matching the two teams of TWorld.
                if (player.World.IsTeamLose[0] || player.World.IsTeamLose[1]) {
                    if (!player.World.IsTeamLose[player.TeamID]) {
                        Vector2 center = new Vector2(player.Grid.MiddleTop.X, player.Grid.MiddleTop.Y + mGridBackgroundBound.Height / 2);
                        Rectangle bound = TRect.sRects[(int)TRect.TRectType.Win];
                        mSpriteBatch.Draw(mGemsTexture, new Vector2(center.X - bound.Width / 2, center.Y - bound.Height / 2), bound, Color.White);
                    }
                }
            }
        }

        /// <summary>
        /// Draws nothing until a target is set. It then draws an up triangle at TargetIconLeftTop,
        /// a player label to its right and the Target label beneath. The label index is Player1
        /// plus this player's Role: Role 1 gives Player2, and Role 4 reaches Com, which follows
        /// Player4 in the enum.
        /// </summary>
        public void DrawPlayerTarget(TPlayer player) {
            if (player.TargetPlayer != null) {
                Vector2 position = player.TargetIconLeftTop;

                DrawMessage(TRect.TRectType.UpTriangle, position);
                DrawMessage((TRect.TRectType)((int)TRect.TRectType.Player1 + (int)player.Role), new Vector2(position.X + TRect.sRects[(int)TRect.TRectType.UpTriangle].Width, position.Y));
                DrawMessage(TRect.TRectType.Target, new Vector2(position.X, position.Y + TRect.sRects[(int)TRect.TRectType.UpTriangle].Height));
            }
        }

        /// <summary>
        /// Centres the digits on leftTop.X: for "123", spacing is 1.5, so the offsets are -27, -9
        /// and 9. The number must not be negative, since a '-' character would reach Int32.Parse
        /// and throw.
        /// </summary>
        private void DrawNumber(int number, Vector2 leftTop) {
            string text = number.ToString();

            float spacing = text.Length / 2.0f;
            // Digits step 18 px while the digit sprites are 25 px wide, so neighbours overlap by 7
            // px; the aligned variants use the same step.
            float width = 18;

            for (int i = 0; i < text.Length; ++i) {
                Vector2 offset = new Vector2((i - spacing) * width, 0);
                DrawSingleDigitNumber(Int32.Parse(text.Substring(i, 1)), leftTop + offset);
            }
        }

        /// <summary>
        /// The last digit is placed at leftTop and each earlier one 18 px further left: 507 puts
        /// '7' at X, '0' at X-18 and '5' at X-36, and the method returns 3. The number must not be
        /// negative.
        /// </summary>
        public int DrawNumberRightAlign(long number, Vector2 leftTop) {
            string text = number.ToString();

            float width = 18;

            for (int i = text.Length - 1; i >= 0; --i) {
                Vector2 offset = new Vector2((text.Length - 1 - i) * width, 0);
                DrawSingleDigitNumber(Int32.Parse(text.Substring(i, 1)), leftTop - offset);
            }

            return text.Length;
        }

        /// <summary>
        /// The first digit is placed at leftTop and each later one 18 px to the right; the method
        /// returns the digit count so callers can place what follows.
        /// </summary>
        public int DrawNumberLeftAlign(long number, Vector2 leftTop) {
            string text = number.ToString();

            float width = 18;

            for (int i = 0; i < text.Length; ++i) {
                Vector2 offset = new Vector2((i) * width, 0);
                DrawSingleDigitNumber(Int32.Parse(text.Substring(i, 1)), leftTop + offset);
            }

            return text.Length;
        }

        /// <summary>
        /// Zero to Nine occupy sRects[0..9], so a digit value doubles as its index. Values above 9
        /// pick non-digit sprites, and negative values are out of range.
        /// </summary>
        public void DrawSingleDigitNumber(int number, Vector2 leftTop) {
            mSpriteBatch.Draw(mGemsTexture, leftTop, TRect.sRects[number], Color.White);
        }

        public void DrawMessage(TRect.TRectType boundType, Vector2 leftTop) {
            mSpriteBatch.Draw(mGemsTexture, leftTop, TRect.sRects[(int)boundType], Color.White);
        }

        public void DrawString(string text, Vector2 position, Color color) {
            mSpriteBatch.DrawString(mFont, text, position, color);
        }

        public Texture2D GemsTexture {
            get { return mGemsTexture; }
        }

        public Rectangle GridBackgroundBound {
            get { return mGridBackgroundBound; }
            set { mGridBackgroundBound = value; }
        }

        public Rectangle GemsFrameBound {
            get { return mGemsFrameBound; }
            set { mGemsFrameBound = value; }
        }

        public Rectangle NextGemBound {
            get { return mNextGemBound; }
            set { mNextGemBound = value; }
        }

        public Vector2[] GemsInfoOffset {
            get { return mGemsInfoOffset; }
            set { mGemsInfoOffset = value; }
        }

        /// <summary>
        /// The setter replaces the shared static table, so every renderer and every TRect lookup
        /// sees the new rectangles.
        /// </summary>
        public Rectangle[] Bounds {
            get { return TRect.sRects; }
            set { TRect.sRects = value; }
        }

        public SpriteFont Font {
            get { return mFont; }
        }

        /// <summary>
        /// Returns the live list, so changes by callers alter what Draw uses.
        /// </summary>
        public List<Rectangle> GemBounds {
            get { return mGemBounds; }
        }

        private ContentManager mContentManager;
        private SpriteBatch mSpriteBatch;
        private SpriteFont mFont;
        private Rectangle mGridBackgroundBound;
        private Rectangle mGemsFrameBound, mElementCircleBound, mNextGemBound;
        private Texture2D mGemsTexture;
        private Vector2[] mGemsInfoOffset;

        private Rectangle[] mHPFrameBounds;
        private Rectangle mHPBound;
        private Rectangle mRedBarBound;

        private Rectangle[] mGamePadButtonBounds;
    }

    /// <summary>
    /// Maps each named sprite to its rectangle in the shared atlas: the rectangle for a TRectType
    /// value k is sRects[k].
    /// </summary>
    public static class TRect {
            public enum TRectType {
                Zero, One, Two, Three, Four, Five, Six, Seven, Eight, Nine, Win, Lose, Mana, Lv, Score, GoalScore, Stone, Target, UpTriangle, DownTriangle, Player1, Player2, Player3, Player4, Com,
                VS, Start, Goal, Bonus, Max, Combo, GoalCombo, Time, Level, Retry, Yes, No, Total, Gems, Colon, QuestionMark, Slash, Hiphen, D, C, B, A, LeftArrow, RightArrow, UpArrow, DownArrow,
                Title, TitleBackground, Arcade, Versus, Adventure, HighestScores, Exit, Single, Cooperate,
                FrameLeftTop, FrameTop, FrameRightTop, FrameLeft, FrameCenter, FrameRight, FrameLeftBottom, FrameBottom, FrameRightBottom,
                AButton, BButton, XButton, YButton, LB, RB,
                Black, White,
                TypeCount
            }

            /// <summary>
            /// Holds 77 entries, one per TRectType member before TypeCount, which has none. Adding
            /// an enum member without a matching entry at the same position shifts every later
            /// lookup. UpArrow and DownArrow reuse the triangle rectangles.
            /// </summary>
            public static Rectangle[] sRects = new Rectangle[] { new Rectangle(245, 252, 25, 30),
                                new Rectangle(271, 252, 25, 30),
                                new Rectangle(297, 252, 25, 30),
                                new Rectangle(323, 252, 25, 30),
                                new Rectangle(350, 252, 25, 30),
                                new Rectangle(376, 252, 25, 30),
                                new Rectangle(403, 252, 25, 30),
                                new Rectangle(430, 252, 25, 30),
                                new Rectangle(456, 252, 25, 30),
                                new Rectangle(480, 252, 25, 30),

                                new Rectangle(257, 438, 114, 50),
                                new Rectangle(257, 368, 114, 50),
                                new Rectangle(437, 53, 132, 32),
                                new Rectangle(0, 0, 1, 1),
                                new Rectangle(437, 103, 89, 32),
                                new Rectangle(702, 5, 72, 30),
                                new Rectangle(267, 555, 202, 34),
                                new Rectangle(596, 8, 86, 27),
                                new Rectangle(407, 423, 28, 30),
                                new Rectangle(440, 423, 28, 30),
                                new Rectangle(433, 204, 40, 30),
                                new Rectangle(473, 204, 40, 30),
                                new Rectangle(513, 204, 40, 30),
                                new Rectangle(553, 204, 40, 30),
                                new Rectangle(594, 204, 68, 30),
                                new Rectangle(671, 252, 50, 30),
                                new Rectangle(263, 308, 107, 40),

                                new Rectangle(310, 103, 75, 32),
                                new Rectangle(437, 153, 100, 32),
                                new Rectangle(596, 125, 67, 30),
                                new Rectangle(437, 3, 109, 32),
                                new Rectangle(596, 165, 93, 30),
                                new Rectangle(310, 53, 79, 32),
                                new Rectangle(310, 3, 84, 32),
                                new Rectangle(309, 152, 114, 38),
                                new Rectangle(310, 203, 55, 30),
                                new Rectangle(374, 203, 50, 30),
                                new Rectangle(596, 85, 73, 30),
                                new Rectangle(596, 45, 78, 30),
                                new Rectangle(514, 252, 25, 30),
                                new Rectangle(602, 252, 25, 30),
                                new Rectangle(572, 252, 25, 30),
                                new Rectangle(542, 252, 25, 30),
                                new Rectangle(261, 123, 32, 34),
                                new Rectangle(261, 82, 32, 34),
                                new Rectangle(261, 41, 32, 34),
                                new Rectangle(261, 1, 32, 34),
                                new Rectangle(464, 295, 80, 68),
                                new Rectangle(556, 295, 80, 68),

                                new Rectangle(407, 423, 28, 30),
                                new Rectangle(440, 423, 28, 30),
                                new Rectangle(23, 864, 323, 147),
                                new Rectangle(226, 3, 15, 173),

                                new Rectangle(10, 423, 122, 60),
                                new Rectangle(10, 483, 122, 60),
                                new Rectangle(10, 543, 180, 60),
                                new Rectangle(10, 603, 250, 60),
                                new Rectangle(10, 663, 80, 60),
                                new Rectangle(10, 723, 114, 60),
                                new Rectangle(10, 783, 170, 60),
                                new Rectangle(511, 513, 20, 20),
                                new Rectangle(531, 513, 20, 20),
                                new Rectangle(564, 513, 20, 20),
                                new Rectangle(511, 533, 20, 20),
                                new Rectangle(531, 533, 20, 20),
                                new Rectangle(564, 533, 20, 20),
                                new Rectangle(511, 569, 20, 20),
                                new Rectangle(531, 553, 20, 20),
                                new Rectangle(564, 569, 20, 20),
                                new Rectangle(511, 409, 33, 33),
                                new Rectangle(547, 409, 33, 33),
                                new Rectangle(511, 443, 33, 33),
                                new Rectangle(547, 443, 33, 33),
                                new Rectangle(494, 371, 47, 30),
                                new Rectangle(555, 371, 47, 30),
                                //black
                                new Rectangle(1022, 1022, 1, 1),
                                //white
                                new Rectangle(1022, 1, 1, 1),
                };
        };

    /// <summary>
    /// Owns the per-team player lists, a countdown, the lose flags, a pause flag and the particle
    /// emitters, and steps every player each frame.
    /// </summary>
    public class TWorld {
        public enum TEmitterType { LvUp, CastMagic, Seal, DeSeal, TypeCount }

        public TWorld() {
            // One list per team, sized from sMaxTeam when the world is built.
            mPlayers = new List<TPlayer>[sMaxTeam];
            for (int i = 0; i < sMaxTeam; ++i) {
                mPlayers[i] = new List<TPlayer>();
            }
        }

        /// <summary>
        /// While paused, dt becomes 0, so players still get Update(0) calls but the countdown
        /// stands still. Time is cut to whole milliseconds: dt 0.0166 subtracts 16 ms and drops the
        /// rest.
        /// </summary>
        public void Update(float dt) {
            if (mIsWorldPaused) {
                dt = 0;
            }

            TimeSpan elapsedTimeSpan = new TimeSpan(0, 0, 0, 0, (int)(dt * 1000));

            mTimeRemain = mTimeRemain.Subtract(elapsedTimeSpan);

            for (int i = 0; i < sMaxTeam; ++i) {
                for (int j = 0; j < mPlayers[i].Count; ++j) {
                    // Players are updated team 0 first, then team 1, each in the order they were
                    // added.
                    mPlayers[i][j].Update(dt);
                }
            }
        }

        /// <summary>
        /// Any player joining a team that already has a member gets Index 1; the first keeps its
        /// existing Index. teamID must be 0 or 1 or the array access throws.
        /// </summary>
        public void AddPlayer(TPlayer player, int teamID) {
            if (mPlayers[teamID].Count > 0) {
                player.Index = 1;
            }

            mPlayers[teamID].Add(player);
            player.TeamID = teamID;
            player.World = this;
        }

        /// <summary>
        /// The team counts as lost only when every member reports IsDead, so the player's IsDead
        /// must already be true when this is called. Otherwise each opponent aiming at this player
        /// is retargeted. The inner loop assigns each other teammate in turn, so the last one in
        /// list order, alive or not, ends up as the target.
        /// </summary>
        public void NotifyPlayerDead(TPlayer player) {
            bool isTeamLose = true;
            List<TPlayer> loseTeamPlayers = GetPlayers(player.TeamID);
            for (int i = 0; i < loseTeamPlayers.Count; ++i) {
                if (!loseTeamPlayers[i].IsDead) {
                    isTeamLose = false;
                    break;
                }
            }
            if (isTeamLose) {
                mIsTeamLose[player.TeamID] = true;
            } else {
                // With two teams, the opposing team is simply the other index.
                int opID = 0;
                if (player.TeamID == 0) {
                    opID = 1;
                } else {
                    opID = 0;
                }
                List<TPlayer> winTeamPlayers = GetPlayers(opID);
                for (int i = 0; i < winTeamPlayers.Count; ++i) {
                    if (winTeamPlayers[i].TargetPlayer == player) {
                        for (int j = 0; j < loseTeamPlayers.Count; ++j) {
                            if (loseTeamPlayers[j] != player) {
                                winTeamPlayers[i].SetTargetPlayer(loseTeamPlayers[j]);
                            }
                        }
                    }
                }



            }
        }

        /// <summary>
        /// Returns the live list for the team; teamID must be within 0 to sMaxTeam - 1.
        /// </summary>
        public List<TPlayer> GetPlayers(int teamID) { return mPlayers[teamID]; }

        public List<TPlayer>[] Players { get { return mPlayers; } }

        public bool[] IsTeamLose { get { return mIsTeamLose; } }

        public bool IsWorldPaused { get { return mIsWorldPaused; } set { mIsWorldPaused = value; } }

        public TParticleEmitter[] ParticleEmitters { get { return mParticleEmitters; } set { mParticleEmitters = value; } }

        /// <summary>
        /// The arrays below are sized from this value when a world is created, while
        /// NotifyPlayerDead and the renderer assume exactly two teams.
        /// </summary>
        public static int sMaxTeam = 2;
        List<TPlayer>[] mPlayers;
        /// <summary>
        /// One flag per team, set by NotifyPlayerDead and read by the renderer to choose the Win or
        /// Lose banner.
        /// </summary>
        bool[] mIsTeamLose = new bool[sMaxTeam];
        bool mIsWorldPaused = false;
        TimeSpan mTimeRemain;

        TParticleEmitter[] mParticleEmitters;
    }
}
