using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Burst.Graphics;
using Burst.Utility;
using Burst.Audio;

namespace ObneBex.Game
{
    // Represents a player
    public class TPlayer
    {
        public enum TRole
        {
            Player1     = 0,           // Local player 1
            Player2     = 1,           // Local player 2
            Player3     = 2,           // Local player 3
            Player4     = 3,           // Local player 4
            Com         = 4,
            None        = 5,
            RoleCount   = 6
        };

        // Reference to the world
        private TWorld  mWorld;

        // Reference to the grid
        private TGrid   mGrid;

        // The left top position of the grid frame
        private Vector2 mGridFrameLeftTop;

        // The messenger for sending or receiving messages
        private TMessenger  mMessenger;

        // The role of the player using this class
        private TRole   mRole;

        // The player which is the target of this player 
        private TPlayer  mTargetPlayer;

        // The left-top corner position of the target icon
        private Vector2 mTargetIconLeftTop;

        // The final left-top position of the target icon
        private Vector2 mTargetIconFinalLeftTop;

        /// <summary>
        /// Number of mana levels a player can hold; also the count of entries AddMana may read from
        /// sManaToLevelUp, so it must not exceed that array's length.
        /// </summary>
        public static int sMaxManaLevel = 3; 
        /// <summary>
        /// Mana needed to reach the next level, indexed by the current level (0 to 2); leftover
        /// mana carries over after each level-up.
        /// </summary>
        private static float[] sManaToLevelUp = new float[] {1000.0f, 1900.0f, 2800.0f};    // The mana to level up to 1, 2 and 3
        /// <summary>
        /// Upper bound for stored mana, taken from the last threshold; reading index 2 ties this to
        /// the table having three entries.
        /// </summary>
        private static float sMaxMana = sManaToLevelUp[2];    // The maximum mana
        public static float sManaMultiplier = 1.5f;

        // The score of current player
        private double  mScore;

        // The target score to add or excess
        private double mTargetScore;

        // The level to control the length of the mana bar: < 4
        private int     mManaLevel;

        // The mana of current player
        private float   mMana;

        // The mana ratio to control the length of the mana bar
        private float   mManaRatio;

        // The target ratio to update mana ratio
        private float   mManaTargetRatio;
        
        // Is current player dead?
        private bool    mIsDead;

        // The ID of the team of current player
        private int mTeamID;

        // The index of the player. Indicates which player we can target. This is not the one in Team class 
        // because there are cases of the same player in different teams, such as the team that with only one player.
        private int mIndex;

        // The array of spell positions
        private List<Vector2> mSpellPositions = new List<Vector2>();

        // The array of spell directions
        private List<Vector2> mSpellDirections = new List<Vector2>();

        /// <summary>
        /// These four spell lists run in parallel: entry i in each belongs to the same spell, so
        /// every add and remove must touch all four together.
        /// </summary>
        private List<Vector2> mSpellTargetPositions = new List<Vector2>();
        private List<TPlayer> mSpellTargetPlayers = new List<TPlayer>();
    
        // The random generator
        protected Random mRandom = new Random();

        // Level center position
        private Vector2     mLevelCenter;

        // Spell emit point
        private Vector2 mManaBarCenter;

        // The constructor
        public TPlayer()
        {
            // The Grid setter also links the grid back to this player, so the grid must be
            // assigned through the property rather than the field.
            Grid = new TGemGrid();
        }

        public TPlayer(int index)
        {
            mIndex = index;
            Grid = new TGemGrid();
        }

        public TPlayer(TMessenger messenger)
        {
            mMessenger = messenger;
            Grid = new TGemGrid();
        }

        // Update the player, like grid, random generator, mana ratio, etc.
        public void Update(float dt)
        {
            // Update the grid
            mGrid.Update(dt);

            // The mana bar, score and target icon only ease toward their targets here; the real
            // values change instantly elsewhere.
            UpdateManaRatio(dt);

            UpdateScore(dt);

            UpdateTargetIcon(dt);

            UpdateSpell(dt);
        }

        private void UpdateManaRatio(float dt)
        {
            // Each frame the displayed ratio moves at most 1.0 per second toward the target. The
            // step is capped by the remaining gap, so it stops exactly on the target and never
            // overshoots.
            if (mManaRatio != mManaTargetRatio)
            {
                float speedRatio = 1.0f;
                float factor = (mManaRatio > mManaTargetRatio) ? -1.0f : 1.0f;
                float v = speedRatio * dt;
                v = Math.Min(v, Math.Abs(mManaRatio - mManaTargetRatio));
                v *= factor;

                mManaRatio += v;
            }
        }

        private void UpdateScore(float dt)
        {
            if (mTargetScore != mScore)
            {
                // The shown score rises by 300 points per second and is capped at the target. It
                // only ever counts upward, so a target below the current score jumps straight to
                // the target.
                float v = 300.0f * dt;
                mScore += v;
                mScore = Math.Min(mScore, mTargetScore);
            }
        }

        // Initialize the score
        public void InitScore(double score)
        {
            mScore = score;
            mTargetScore = score;
        }

        // Update the position of the target icon
        private void UpdateTargetIcon(float dt)
        {
            // Only X is animated; Y is set directly when a target is chosen. The icon slides at
            // 700 pixels per second and is clamped so it stops on the final position.
            if (mTargetIconLeftTop.X != mTargetIconFinalLeftTop.X)
            {
                float speedRatio = 700.0f;
                float v = speedRatio * dt;

                if (mTargetIconLeftTop.X < mTargetIconFinalLeftTop.X)
                {
                    mTargetIconLeftTop.X += v;
                    mTargetIconLeftTop.X = Math.Min(mTargetIconLeftTop.X, mTargetIconFinalLeftTop.X);
                }
                else
                {
                    mTargetIconLeftTop.X -= v;
                    mTargetIconLeftTop.X = Math.Max(mTargetIconLeftTop.X, mTargetIconFinalLeftTop.X);
                }
            }
        }

        // Update the position of the spell
        private void UpdateSpell(float dt)
        {
            float speedRatio = 500.0f;
            float v = speedRatio * dt;
            // Emitter slots used here: 1 is the spell trail, 2 is the seal impact on a rival and 3
            // is the unseal impact on this player's grid. Slot 0 is used for level-ups in AddMana.
            TParticleEmitter spellEmitter = mWorld.ParticleEmitters[(int)TWorld.TEmitterType.CastMagic];
            TParticleEmitter sealEmitter = mWorld.ParticleEmitters[(int)TWorld.TEmitterType.Seal]; 
            TParticleEmitter deSealEmitter = mWorld.ParticleEmitters[(int)TWorld.TEmitterType.DeSeal]; 

            // The index only advances when a spell is kept, so removing an entry does not skip the
            // spell that slides into slot i.
            for (int i = 0; i < mSpellPositions.Count; )
            {
                // A spell counts as arrived within 9 pixels of its target (9 squared is 81), or
                // within this frame's step, so a long frame cannot step over that radius.
                if ((mSpellPositions[i] - mSpellTargetPositions[i]).LengthSquared() < Math.Max(81.0f, v * v))
                {
                    // Seal other player's grid or de-seal current grid
                    if (mSpellTargetPlayers[i] != this)
                    {
                        // Y is negated for the particle system, whose 2D projection runs from
                        // -height at the bottom to 0 at the top.
                        sealEmitter.AddEmitPoint(new Vector3(mSpellTargetPositions[i].X, -mSpellTargetPositions[i].Y, 0));
                        // Each spell seals one row on the rival, and Seal may mark that player
                        // dead.
                        mSpellTargetPlayers[i].Seal(1);
                        TAudioManager.PlayCue2D("Se_4");
                    }
                    else
                    {
                        deSealEmitter.AddEmitPoint(new Vector3(mSpellTargetPositions[i].X, -mSpellTargetPositions[i].Y, 0));
                        // A self-targeted spell removes one sealed row from this player's own
                        // grid.
                        mGrid.AddSealedLevel(-1);                        
                    }

                    // Remove elements
                    mSpellPositions.RemoveAt(i);
                    mSpellDirections.RemoveAt(i);
                    mSpellTargetPositions.RemoveAt(i);
                    mSpellTargetPlayers.RemoveAt(i);
                }
                else
                {
                    Vector2 newPos = mSpellPositions[i];
                    newPos.X += mSpellDirections[i].X * v;
                    newPos.Y += mSpellDirections[i].Y * v;
                    mSpellPositions[i] = newPos;
                    spellEmitter.AddEmitPoint(new Vector3(newPos.X, -newPos.Y, 0));

                    i++;
                }
            }
        }

        private void AddSpell(TPlayer targetPlayer)
        {
            // Player from mSpellTargetPlayers is the one to cast a spell on
            // Or the spell remove current player's sealed grid
            mSpellTargetPlayers.Add(targetPlayer);

            // Aim at a random point within 50 pixels either side of the target grid's centre, just
            // below its bottom edge.
            Vector2 targetPos = new Vector2(
                targetPlayer.Grid.MiddleTop.X + mRandom.Next(0, 100) - 50,
                targetPlayer.Grid.LeftBottom.Y + 5);

            // Set the position to emite the spell
            mSpellTargetPositions.Add(targetPos);

            // Decide the direction of a spell            
            Vector2 direction = targetPos - mManaBarCenter;
            // The direction is normalized so the speed in UpdateSpell is in pixels per second. If
            // the target point equals the emit point, the vector is zero and Normalize yields NaN.
            direction.Normalize();
            mSpellDirections.Add(direction);

            // Set the left-top corner position of the spell
            mSpellPositions.Add(mManaBarCenter);

            TAudioManager.PlayCue2D("Se_8");
        }

        // Initialize target player, called by the game only at beginning
        public void InitTargetPlayer(TPlayer player)
        {
            mTargetPlayer = player;
            Point p = mTargetPlayer.Grid.LeftBottom;
            // Offset the icon by this player's index times half this grid's width, so several
            // players aiming at the same grid don't overlap.
            mTargetIconFinalLeftTop.X = p.X + mIndex * (mGrid.MiddleTop.X - mGrid.LeftBottom.X) ;
            mTargetIconFinalLeftTop.Y = p.Y + 37;
            // On the first assignment the icon snaps to its place. SetTargetPlayer leaves the
            // current position so the icon slides over.
            mTargetIconLeftTop = mTargetIconFinalLeftTop;
        }

        public void SetTargetPlayer(TPlayer player)
        {
            mTargetPlayer = player;
            Point p = mTargetPlayer.Grid.LeftBottom;
            mTargetIconFinalLeftTop.X = p.X + mIndex * (mGrid.MiddleTop.X - mGrid.LeftBottom.X);
            mTargetIconFinalLeftTop.Y = p.Y + 37;

            TAudioManager.PlayCue2D("Se_13");
        }

        public void SetSeed(int seed)
        {
            // Reseeding replaces the generator, so identical seeds repeat spell offsets and
            // anything else drawn from RandomGenerator.
            mRandom = new Random(seed);
        }

        // Add mana, called when a group is removed
        public void AddMana(float mana, int comboCount)
        {
            // Combo multiplier: 2^(1 + c/2) * 10 * c / 2. For example, c = 2 gives 4 * 10 * 1 =
            // 40. A combo count of 0 gives 0 mana.
            mana *= (float)Math.Pow(2, 1 + comboCount / 2.0) * 10 * comboCount / 2;
            mMana += mana;

            // A loop, because one large gain can pass several thresholds. At the top level, mana
            // is refilled to the last threshold so the bar shows full.
            while (mManaLevel < sMaxManaLevel && mMana >= sManaToLevelUp[mManaLevel])
            {
                mMana -= sManaToLevelUp[mManaLevel];
                mManaLevel++;
                if (mManaLevel == sMaxManaLevel)
                {
                    mMana = sManaToLevelUp[mManaLevel - 1];
                }

                mWorld.ParticleEmitters[(int)TWorld.TEmitterType.LvUp].AddEmitPoint(new Vector3(mLevelCenter.X, -mLevelCenter.Y, 0));

                TAudioManager.PlayCue2D("Se_9");
            }   // End while

            // The clamp also catches negative input mana, which would otherwise lower the stored
            // value below zero.
            mMana = MathHelper.Clamp(mMana, 0.0f, sMaxMana);

            if (mManaLevel >= sManaToLevelUp.Length)
            {
                mManaTargetRatio = 1.0f;
            }
            else
            {
                // For example, 950 mana at level 1 gives 950 / 1900 = 0.5 of the bar.
                mManaTargetRatio = mMana / sManaToLevelUp[mManaLevel];
            }
        }

        public void AddScore(float mana, int comboCount)
        {
            // Score grows more slowly with combos than mana does: 2^(1 + c/5). The target is
            // capped at 99,999,999.
            mTargetScore += mana * comboCount * Math.Pow(2, 1 + comboCount / 5.0);
            mTargetScore = Math.Min(mTargetScore, 9.9999999E7d);
        }

        // Cast spell, but do not specify which player is going to be the target 
        // Called by both of seal and de-seal
        public void CastSpell()
        {
            // Casting costs a full level and clears any partial mana, so the bar restarts from
            // empty.
            if (mManaLevel < 1) return;
            mManaLevel--;

            mMana = 0.0f;
            mManaRatio = 0.0f;
            mManaTargetRatio = 0.0f;
        }

        public void SealTarget()
        {
            if (mManaLevel < 1 || mTargetPlayer == null) return;
            CastSpell();

            AddSpell(mTargetPlayer);
        }

        public void Seal(int manaLevel)
        {
            mGrid.AddSealedLevel(manaLevel);
            mGrid.ShakeAllGems();

            // The player is out once sealed rows reach one short of the valid row count.
            if (mGrid.SealedLevel >= mGrid.ValidRowCount - 1)
            {
                Dead();
            }
        }

        // De-seal local player's grid, called when mLevel - 1 didn't cover matched gems
        public void DeSeal()
        {
            // Needs at least one level. A sealed level of 0 still passes this check. Like sealing,
            // it costs the level and any partial mana: a full bar kept would win the level back.
            if (mManaLevel < 1 || mGrid.SealedLevel < 0) return;
            CastSpell();

            AddSpell(this);
        }

        // The player is dead
        public void Dead()
        {
            mIsDead = true;
            // A dead player's grid is sealed further so its remaining rows are covered.
            mGrid.AddSealedLevel(mGrid.ValidRowCount - 1);

            // Tell world to end the game
            mWorld.NotifyPlayerDead(this);
        }

        // Properties
        // The grid
        public TGrid Grid
        {
            get { return mGrid; }
            set { mGrid = value; mGrid.Player = this; }
        }

        public Vector2 GridFrameLeftTop
        {
            get { return mGridFrameLeftTop; }
            set { mGridFrameLeftTop = value; }
        }

        public TMessenger Messenger
        {
            get { return mMessenger; }
            set { mMessenger = value; }
        }

        public int ManaLevel
        {
            get { return mManaLevel; }
            set { mManaLevel = value; }
        }

        public float Mana
        {
            get { return mMana; }
        }

        public float ManaRatio
        {
            get { return mManaRatio; }
        }

        public double Score
        {
            get { return mScore; }
        }

        public bool IsDead
        {
            get { return mIsDead; }
        }

        public int TeamID
        {
            get { return mTeamID; }
            set { mTeamID = value; }
        }

        public TWorld World
        {
            get { return mWorld; }
            set { mWorld = value; }
        }

        public TPlayer TargetPlayer
        {
            get { return mTargetPlayer; }
        }

        public Random RandomGenerator
        {
            get { return mRandom; }
        }

        public int Index
        {
            get { return mIndex; }
            set { mIndex = value; }
        }

        public TRole Role
        {
            get { return mRole; }
            set { mRole = value; }
        }

        public Vector2 TargetIconLeftTop
        {
            get { return mTargetIconLeftTop; }
        }

        public Vector2 LevelCenter
        {
            get { return mLevelCenter; }
            set { mLevelCenter = value; }
        }

        public Vector2 ManaBarCenter
        {
            get { return mManaBarCenter; }
            set { mManaBarCenter = value; }
        }
    }
}
