/*
 * Exercises versus mode: the setup screen driven on pad 1, setup and battle states built directly,
 * and a battle played to its end. Private battle fields are read by name through GameDriver.Field
 * to check roles per team, the time limit, the computer level and the pad index. PlayToEnd runs
 * frames until a team's lose flag is set, and the end menu then offers a fresh battle or a return
 * to setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ObneBex.Game;

namespace ObneBex.Tests
{
    public class VersusTests
    {
        /// <summary>
        /// Presses each button on pad 1 in turn by prefixing "Pad1.".
        /// </summary>
        static void Press(GameDriver driver, params string[] buttons)
        {
            foreach (string button in buttons)
                driver.Press("Pad1." + button);
        }

        // Plays on until a side has lost and the end menu is up (after the 2 s end delay).
        static TWorld PlayToEnd(GameDriver driver, TFreeBattleState battle)
        {
            TWorld world = GameDriver.Field<TWorld>(battle, "mWorld");
            // Capped at 18000 frames, and stops early once either team's lose flag is set.
            for (int i = 0; i < 60 * 300 && !(world.IsTeamLose[0] || world.IsTeamLose[1]); i++)
                driver.Frames(1);
            // Extra frames let the end delay pass so the end menu is up when this returns.
            driver.Frames(150);
            return world;
        }

        [Fact]
        public void SetupOnAPadStartsAFreeBattleWithTheChosenRolesTimeAndLevel()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.WaitFor<TTitleState>();
                driver.Press("Pad1");
                // One step down from the first title entry leads to versus setup.
                Press(driver, "DPadDown", "A");
                driver.WaitFor<TVersusSetupState>();
                // Slot 1: Player1 (pad 1). Slot 3: Com (pads 2-4 are skipped). Then 5 minutes, Hard.
                Press(driver, "A", "DPadUp", "A", "DPadRight", "DPadRight", "A", "DPadUp", "A",
                    "DPadLeft", "DPadLeft", "DPadDown", "DPadRight", "A", "DPadDown", "DPadRight", "A");
                Assert.Contains("5 minutes", driver.DrawnTexts());
                // Role labels in slot order, picked out of all drawn texts by their wording.
                Assert.Equal(new[] { "Player1", "None", "Com", "None" },
                    driver.DrawnTexts().Where(t => t == "None" || t.StartsWith("Player") || t == "Com"));
                Press(driver, "DPadDown", "A");

                TFreeBattleState battle = driver.WaitFor<TFreeBattleState>();
                TWorld world = GameDriver.Field<TWorld>(battle, "mWorld");
                // Single throws unless each team holds exactly one player, so slots 1 and 3 landed
                // on different teams.
                Assert.Equal(TPlayer.TRole.Player1, world.GetPlayers(0).Single().Role);
                Assert.Equal(TPlayer.TRole.Com, world.GetPlayers(1).Single().Role);
                Assert.Equal(TimeSpan.FromMinutes(5), GameDriver.Field<TimeSpan>(battle, "mTimeRemain"));
                Assert.Equal(TAIController.TLevel.Hard, GameDriver.Field<List<TAIController>>(battle, "mAIControllers").Single().Level);
                // Pad 1 is index 0.
                Assert.Equal(0, GameDriver.Field<List<TPlayerController>>(battle, "mPlayerControllers").Single().GamePadIndex);
            }
        }

        [Fact]
        public void SetupBuiltWithAPlayerCountOpensWithFourEmptySlots()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.WaitFor<TTitleState>();
                driver.Game.GameStateManager.SetActiveGameState(new TVersusSetupState(2));
                driver.WaitFor<TVersusSetupState>();
                // A setup built with a player count still shows all four slots as None.
                Assert.Equal(4, driver.DrawnTexts().Count(t => t == "None"));
            }
        }

        [Fact]
        public void BattleEndsWithWinAndLoseThenPlayAgainAndReturnToSetup()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.WaitFor<TTitleState>();
                driver.Press("Pad1");
                TPlayer.TRole[] roles = { TPlayer.TRole.Player1, TPlayer.TRole.None, TPlayer.TRole.Com, TPlayer.TRole.None };
                // Built directly with Normal level and five minutes; pad 1 was pressed first so
                // the Player1 slot has a pad.
                driver.Game.GameStateManager.SetActiveGameState(
                    new TFreeBattleState(roles, TAIController.TLevel.Normal, TimeSpan.FromMinutes(5)));
                TFreeBattleState battle = driver.WaitFor<TFreeBattleState>();

                // The idle pad player's board fills up first.
                TWorld world = PlayToEnd(driver, battle);
                Assert.Equal(new[] { true, false }, world.IsTeamLose);
                var draws = driver.Game.GraphicsDevice.Draws;
                // Exactly one Win and one Lose overlay, one per team.
                Assert.Single(draws, d => d.Source.Equals(TRect.sRects[(int)TRect.TRectType.Win]));
                Assert.Single(draws, d => d.Source.Equals(TRect.sRects[(int)TRect.TRectType.Lose]));
                Assert.Equal(new[] { "Play Again", "Return To Setup Page" }, driver.DrawnTexts());

                // A on the first entry builds a new battle state whose time starts again at five
                // minutes.
                Press(driver, "A");
                TFreeBattleState again = driver.WaitFor<TFreeBattleState>();
                Assert.NotSame(battle, again);
                Assert.Equal(TimeSpan.FromMinutes(5), GameDriver.Field<TimeSpan>(again, "mTimeRemain"));

                PlayToEnd(driver, again);
                Press(driver, "DPadDown", "A");
                driver.WaitFor<TVersusSetupState>();
                // One frame lets setup draw, so the kept roles appear among the texts.
                driver.Frames(1);
                Assert.Contains("Player1", driver.DrawnTexts());
                Assert.Contains("Com", driver.DrawnTexts());
            }
        }
    }
}
