using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ObneBex.Game;

namespace ObneBex.Tests
{
    /// <summary>
    /// The gem rules and the computer player, on grids built and joined by a versus battle
    /// (TFreeBattleState) running in MainGame.
    /// </summary>
    public class RulesTests
    {
        const TGemType N = TGemType.None, R = TGemType.Red, Y = TGemType.Yellow, B = TGemType.Blue, G = TGemType.Green;

        /// <summary>The versus battle as TVersusSetupState starts it; only opens its world to the test.</summary>
        sealed class Battle : TFreeBattleState
        {
            public Battle(params TPlayer.TRole[] roles) : base(roles, TAIController.TLevel.Hard) { }
            public TWorld World { get { return mWorld; } }
            public TAIController Com { get { return mAIControllers[0]; } }
            public bool Playing { get { return mCurrentCountDownTime < 0; } }
            public bool Ended { get { return mIsGameEnded; } }
        }

        static Battle Start(GameDriver driver, params TPlayer.TRole[] roles)
        {
            driver.WaitFor<TTitleState>();
            Battle battle = new Battle(roles);
            driver.Game.GameStateManager.SetActiveGameState(battle);
            return driver.WaitFor<Battle>();
        }

        static void Play(GameDriver driver, Battle battle)
        {
            while (!battle.Playing)
                driver.Frames(1);
        }

        /// <summary>Makes a column hold these gems from the bottom row up, as a stack the game would have built.</summary>
        static void Stack(TGrid grid, int column, params TGemType[] gems)
        {
            for (int row = 0; row < grid.RowCount; row++)
                grid.Columns[column].GetGem(row).GemType = row < gems.Length ? gems[row] : N;
            grid.Columns[column].mMaxGemHeight = gems.Length;
        }

        static void Piece(TGrid grid, TGemType top, TGemType pivot)
        {
            grid.FallingGemGroup.Gems[0].GemType = top;
            grid.FallingGemGroup.Gems[1].GemType = pivot;
            grid.FallingGemGroup.Gems[2].GemType = N;
        }

        static TGemType At(TGrid grid, int column, int row)
        {
            return grid.Columns[column].GetGem(row).GemType;
        }

        /// <summary>Holds the keys (Down drops the pieces of both keyboard players) until the condition holds.</summary>
        static void HoldUntil(GameDriver driver, Func<bool> done, params string[] keys)
        {
            for (int i = 0; i < 600 && !done(); i++)
            {
                InputState.Hold(keys);
                driver.Game.Tick();
            }
            InputState.Hold();
            Assert.True(done());
        }

        [Fact]
        public void FourTouchingGemsClearTheGemsAboveDropAndTheNextWaveIsAChain()
        {
            using (GameDriver driver = new GameDriver())
            {
                Battle battle = Start(driver, TPlayer.TRole.Player1, TPlayer.TRole.None, TPlayer.TRole.Player2, TPlayer.TRole.None);
                TPlayer player = battle.World.GetPlayers(0)[0];
                TGrid grid = player.Grid;
                // The red/blue piece lands in column 2: its red makes four reds, its blue touches
                // only two blues and stays; the blues above the cleared reds drop beside blues in
                // row 0 and make five, the second wave.
                Stack(grid, 0, R, R);
                Stack(grid, 1, R, B, B);
                Stack(grid, 3, B, Y);
                Stack(grid, 4, B);
                Piece(grid, B, R);
                Play(driver, battle);
                HoldUntil(driver, () => grid.MaxComboCount == 2 && !grid.IsUpdating && !grid.HasFreeFallingGems, "Down");
                driver.Frames(60);

                for (int column = 0; column < grid.ColumnCount; column++)
                    for (int row = 0; row < grid.ValidRowCount; row++)
                        Assert.Equal(column == 3 && row == 0 ? Y : N, At(grid, column, row));
                Assert.Equal(1, grid.TotalComboCount);
                // Gem totals: one per gem times 1.8^(chain-1).
                Assert.Equal(4f, grid.GemsCount[(int)R], 3);
                Assert.Equal(9f, grid.GemsCount[(int)B], 3);
                // Every gem of a group of n adds n * 2^(1 + c/2) * 10 * c / 2 mana and
                // n * c * 2^(1 + c/5) score: 4 * 4 * 14.142 + 5 * 5 * 40 = 1226.27 mana, which
                // passes the first level at 1000.
                Assert.Equal(1, player.ManaLevel);
                Assert.Equal(226.27f, player.Mana, 1);
                Assert.Equal(4 * 4 * Math.Pow(2, 1.2) + 5 * 5 * 2 * Math.Pow(2, 1.4), player.Score, 2);
            }
        }

        [Fact]
        public void ManaLevelsSealingTheTargetAndUnsealingOneselfEachCostALevel()
        {
            using (GameDriver driver = new GameDriver())
            {
                Battle battle = Start(driver, TPlayer.TRole.Player3, TPlayer.TRole.None, TPlayer.TRole.Player2, TPlayer.TRole.None);
                TPlayer caster = battle.World.GetPlayers(0)[0], target = battle.World.GetPlayers(1)[0];
                Play(driver, battle);
                Assert.Same(target, caster.TargetPlayer);

                // Levels come at 1000, then 1900, then 2800 more; leftover mana carries over and
                // the last level holds the bar full.
                caster.AddMana(2899f / 40, 2);
                Assert.Equal(1, caster.ManaLevel);
                Assert.Equal(1899f, caster.Mana, 1);
                caster.AddMana(1f / 40, 2);
                Assert.Equal(2, caster.ManaLevel);
                caster.AddMana(2800f / 40, 2);
                Assert.Equal(3, caster.ManaLevel);
                Assert.Equal(2800f, caster.Mana, 1);

                // X on the caster's pad seals its target. The target's seal rises once the piece
                // it drops (Down, on the keyboard) has landed, and is a floor for the next.
                driver.Press("Pad3.X");
                Assert.Equal(2, caster.ManaLevel);
                Assert.Equal(0f, caster.Mana);
                HoldUntil(driver, () => target.Grid.SealedLevel == 0, "Down");
                Assert.Equal(-1, caster.Grid.SealedLevel);
                for (int column = 0; column < target.Grid.ColumnCount; column++)
                    Stack(target.Grid, column);
                HoldUntil(driver, () => At(target.Grid, 2, 1) != N, "Down");
                Assert.Equal(N, At(target.Grid, 2, 0));

                // W: unsealing costs the target a level and its mana, as sealing does (kept at the
                // top, the full bar would win the level back with the next clear), and lowers its
                // seal: the gems resting on it drop to the floor. The caster (Y) has no seal to lift.
                target.AddMana(5700f / 40, 2);
                Assert.Equal(3, target.ManaLevel);
                driver.Press("W", "Pad3.Y");
                Assert.Equal(2, target.ManaLevel);
                Assert.Equal(0f, target.Mana);
                Assert.Equal(2, caster.ManaLevel);
                HoldUntil(driver, () => target.Grid.SealedLevel == -1 && At(target.Grid, 2, 0) != N, "Down");

                // Casting from the top level costs that level and the full bar.
                caster.AddMana(2800f / 40, 2);
                caster.CastSpell();
                Assert.Equal(2, caster.ManaLevel);
                Assert.Equal(0f, caster.Mana);
            }
        }

        [Fact]
        public void APlayerWithNoRoomForANewPieceDiesItsFoesTurnToTheTeammateAndTheTeamLosesLast()
        {
            using (GameDriver driver = new GameDriver())
            {
                Battle battle = Start(driver, TPlayer.TRole.Player1, TPlayer.TRole.Player2, TPlayer.TRole.Player3, TPlayer.TRole.Player4);
                TPlayer first = battle.World.GetPlayers(0)[0], second = battle.World.GetPlayers(0)[1];
                TPlayer foe = battle.World.GetPlayers(1)[0], foe2 = battle.World.GetPlayers(1)[1];
                Play(driver, battle);
                Assert.Same(first, foe.TargetPlayer);
                Assert.Same(second, foe2.TargetPlayer);

                // Z turns both keyboard players' pieces flat on their full columns 2 and 3, so
                // they fill the spawn cells. The first dies while the second still lives, then
                // the second.
                Fill(first.Grid);
                Fill(second.Grid);
                driver.Press("Z");
                HoldUntil(driver, () => second.IsDead, "Down");
                Assert.True(first.IsDead);
                Assert.Same(second, foe.TargetPlayer);
                Assert.True(battle.World.IsTeamLose[0]);
                Assert.False(battle.World.IsTeamLose[1]);
                driver.Frames(2);
                Assert.True(battle.Ended);
                Assert.Contains(driver.Game.GraphicsDevice.Draws, d => d.Source.Equals(TRect.sRects[(int)TRect.TRectType.Win]));
            }
        }

        /// <summary>Columns 2 and 3 full in a checkerboard that never clears, and a green pair falling.</summary>
        static void Fill(TGrid grid)
        {
            TGemType[] even = Enumerable.Range(0, grid.ValidRowCount).Select(i => i % 2 == 0 ? R : Y).ToArray();
            Stack(grid, 2, even);
            Stack(grid, 3, even.Select(t => t == R ? Y : R).ToArray());
            Piece(grid, G, G);
        }

        [Fact]
        public void TheComTurnsItsPieceBringsItToTheChosenColumnAndDropsIt()
        {
            using (GameDriver driver = new GameDriver())
            {
                Battle battle = Start(driver, TPlayer.TRole.Player1, TPlayer.TRole.None, TPlayer.TRole.Com, TPlayer.TRole.None);
                TGrid grid = battle.World.GetPlayers(1)[0].Grid;
                // A red in column 5: the COM chooses column 4 beside it and turns the piece so
                // that its red (gem 0) comes down there, the blue pivot in column 3.
                Stack(grid, 5, R);
                Piece(grid, R, B);
                Play(driver, battle);
                driver.Frames(1);
                Assert.True(battle.Com.HasConfirmColumn);
                Assert.Equal(4, battle.Com.TargetColumn);

                HoldUntil(driver, () => !grid.FallingGemGroup.IsValid);
                driver.Frames(30);
                Assert.Equal(R, At(grid, 4, 0));
                Assert.Equal(B, At(grid, 3, 0));
                Assert.Equal(N, At(grid, 2, 0));
            }
        }
    }
}
