/*
 * Plays arcade stages end to end through GameDriver, mostly by pressing keys and pads and stepping
 * frames. Where menus or play would take long, it reaches into private fields (mWorld, mBonus,
 * mCurrentLevel) or kills players directly. The first test follows a Single stage through the win,
 * bonuses, next stage, Retry and a return to the title. The second checks that a name entered
 * after the given stage is saved at its rank in hs.sav. The third checks that two boards are
 * driven by separate pads and that the pause menu can reassign the second board's pad. The last
 * test is a plain check on TGemGroup.Reset.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Burst.Game;
using ObneBex.Game;

namespace ObneBex.Tests
{
    public class ArcadeTests
    {
        /// <summary>
        /// mWorld is a private field of the stage, read by reflection.
        /// </summary>
        static TWorld World(TGameState stage) { return GameDriver.Field<TWorld>(stage, "mWorld"); }

        /// <summary>
        /// Keeps the names held for the given number of ticks, then releases everything for one
        /// extra tick. The next Press or Hold therefore starts from released keys and is seen as a
        /// new press.
        /// </summary>
        static void Hold(GameDriver driver, int frames, params string[] names)
        {
            for (int i = 0; i < frames; i++)
            {
                InputState.Hold(names);
                driver.Game.Tick();
            }
            InputState.Hold();
            driver.Game.Tick();
        }

        /// <summary>Steps until a new state (not the one given) is active and faded in.</summary>
        static T Next<T>(GameDriver driver, TGameState old) where T : TGameState
        {
            // Ticks while the old state is still active or the new one is still fading in, for at
            // most 300 ticks. Assert.IsType then fails if the state reached is not a T.
            for (int i = 0; i < 300 && (driver.State == old || !driver.State.IsEndEntering()); i++)
                driver.Game.Tick();
            return Assert.IsType<T>(driver.State);
        }

        /// <summary>
        /// Waits for the title so that the game has started, then swaps the stage in directly,
        /// skipping the menus.
        /// </summary>
        static TArcadeState StartStage(GameDriver driver, TArcadeState stage)
        {
            driver.WaitFor<TTitleState>();
            driver.Game.GameStateManager.SetActiveGameState(stage);
            driver.WaitFor<TArcadeState>();
            driver.Frames(250); // countdown
            return stage;
        }

        static void Win(GameDriver driver, TArcadeState stage)
        {
            // Team 1 holds the COM players; killing every one of them makes team 0 win the stage.
            foreach (TPlayer com in World(stage).GetPlayers(1))
                com.Dead();
            driver.Frames(200); // end delay, panel and words, then the bonuses count up
        }

        [Fact]
        public void SingleStagePlayedToItsEndLeadsToNextStageRetryAndTitle()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.WaitFor<TTitleState>();
                driver.Press("Enter"); // Arcade
                driver.Frames(60);
                driver.Press("Enter"); // Single
                TArcadeState stage = driver.WaitFor<TArcadeState>(300);
                driver.Frames(250);
                // Team 0, slot 0 is the human player's board.
                TPlayer player = World(stage).GetPlayers(0)[0];
                // The first Single stage has exactly one COM opponent.
                Assert.Single(World(stage).GetPlayers(1));
                // Twenty frames of Left push the falling group against the left wall, so its
                // second gem sits in column 0.
                Hold(driver, 20, "Left");
                Assert.Equal(0, player.Grid.FallingGemGroup.Gems[1].mPoint.X);

                // The COM side loses: the result panel, then Z goes on with the score and bonuses.
                Win(driver, stage);
                driver.Press("Z");
                Assert.Contains(driver.Game.GraphicsDevice.Draws, d => d.Source.Equals(TRect.sRects[(int)TRect.TRectType.Bonus]));
                Assert.Contains("Press A to Next Stage", driver.DrawnTexts());
                float[] bonus = GameDriver.Field<float[]>(stage, "mBonus");
                // The second bonus must be above 40000 for this stage.
                Assert.True(bonus[1] > 40000);
                // The score plus both bonuses must become the next stage's starting score.
                double carried = player.Score + (double)(bonus[0] + bonus[1]);
                driver.Press("Z");
                TArcadeState second = Next<TArcadeState>(driver, stage);
                // mCurrentLevel counts from 0, so 1 is the second stage.
                Assert.Equal(1, GameDriver.Field<int>(second, "mCurrentLevel"));
                // The second stage has two COM opponents.
                Assert.Equal(2, World(second).GetPlayers(1).Count);
                player = World(second).GetPlayers(0)[0];
                Assert.Equal(carried, player.Score);

                // The player's own stack tops out: Retry, Yes restarts the stage at its start score.
                driver.Frames(250);
                // Drops groups by holding Down for up to 40 rounds of 60 frames, until the
                // player's stack tops out and team 0 loses.
                for (int i = 0; i < 40 && !World(second).IsTeamLose[0]; i++)
                    Hold(driver, 60, "Down");
                Assert.True(World(second).IsTeamLose[0]);
                driver.Frames(130);
                Assert.Contains(driver.Game.GraphicsDevice.Draws, d => d.Source.Equals(TRect.sRects[(int)TRect.TRectType.Retry]));
                // Enter picks Yes, which is the first choice on the Retry prompt.
                driver.Press("Enter");
                TArcadeState retried = Next<TArcadeState>(driver, second);
                Assert.Equal(1, GameDriver.Field<int>(retried, "mCurrentLevel"));
                // The retried stage starts again from the carried score, not from the score the
                // player had when losing.
                Assert.Equal(carried, World(retried).GetPlayers(0)[0].Score);

                // No goes back to the title.
                driver.Frames(250);
                // Kills the player directly so that the Retry prompt comes without playing the
                // stage out.
                World(retried).GetPlayers(0)[0].Dead();
                driver.Frames(130);
                // Down moves the choice to No.
                driver.Press("Down");
                driver.Press("Enter");
                Next<TTitleState>(driver, retried);
            }
        }

        [Fact]
        public void NameEnteredAfterTheLastStageIsSavedAtItsRank()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Enters an arcade state built from 7, 100000 and player one straight from the
                // title. After the win and two Z presses the game moves to name entry instead of
                // another stage.
                TArcadeState stage = StartStage(driver, new TArcadeState(7, 100000, PlayerIndex.One));
                Win(driver, stage);
                driver.Press("Z");
                driver.Press("Z");
                TEnterNameState enterName = Next<TEnterNameState>(driver, stage);
                driver.Press("Z"); // skips the panel's growth and confirms nothing yet
                // Q is focused: Right to W, type W E E, delete one, confirm with Z.
                foreach (string key in new[] { "Right", "Enter", "Right", "Enter", "Enter", "Back", "Z" })
                    driver.Press(key);
                Next<TShowResultState>(driver, enterName);

                THighScoreData saved;
                using (FileStream file = File.OpenRead(driver.SavePath))
                    saved = (THighScoreData)new XmlSerializer(typeof(THighScoreData)).Deserialize(file);
                // The new name must land third, between the existing entries, in the saved table.
                Assert.Equal(new[] { "Aster", "Brin", "WE", "Corvo" }, saved.PlayerNames.Take(4));
                // The saved score is the 100000 given to the stage plus what the stage added. The
                // range allows for bonuses that depend on timing.
                Assert.InRange(saved.Scores[2], 140000, 148000);
                // The entry pushed off the end of the table is expected to be gone.
                Assert.DoesNotContain("Juno", saved.PlayerNames);
            }
        }

        [Fact]
        public void CooperateStageWithTwoPadsDrivingTwoBoards()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.WaitFor<TTitleState>();
                // Holding a pad's name registers it as connected, as
                // InputManagerReportsAPressForOneFrameOnly shows, so both pads are known before
                // Cooperate is chosen.
                Hold(driver, 1, "Pad1", "Pad2");
                driver.Press("Pad1.A"); // Arcade
                driver.Frames(60);
                driver.Press("Pad1.DPadDown");
                driver.Press("Pad1.A"); // Cooperate
                TArcadeState stage = driver.WaitFor<TArcadeState>(300);
                driver.Frames(250);
                TPlayer first = World(stage).GetPlayers(0)[0], second = World(stage).GetPlayers(0)[1];
                // Pad 1 pushes the first board's group to the left wall (column 0). Pad 2 pushes
                // the second board's group right, where the test expects column 4.
                Hold(driver, 20, "Pad1.DPadLeft", "Pad2.DPadRight");
                Assert.Equal(0, first.Grid.FallingGemGroup.Gems[1].mPoint.X);
                Assert.Equal(4, second.Grid.FallingGemGroup.Gems[1].mPoint.X);

                // Pause, Player2 Controller, Right to pad 3, apply, resume: pad 3 drives the second board.
                Hold(driver, 1, "Pad3");
                // On pad 1: Start pauses, two Downs reach Player2 Controller, A opens it, Right
                // moves to pad 3, A applies, Start resumes.
                foreach (string button in new[] { "Start", "DPadDown", "DPadDown", "A", "DPadRight", "A", "Start" })
                    driver.Press("Pad1." + button);
                Hold(driver, 20, "Pad3.DPadLeft");
                // Pad 3 alone moves the second board's group from column 4 to 2, and the first
                // board does not move.
                Assert.Equal(2, second.Grid.FallingGemGroup.Gems[1].mPoint.X);
                Assert.Equal(0, first.Grid.FallingGemGroup.Gems[1].mPoint.X);

                // The result panel lists both players in its column.
                Win(driver, stage);
                // X position of the result panel's column of player rows: half the viewport width
                // minus 180.
                int column = driver.Game.Viewport.Width / 2 - 180;
                foreach (TRect.TRectType type in new[] { TRect.TRectType.Player1, TRect.TRectType.Player2 })
                    Assert.Contains(driver.Game.GraphicsDevice.Draws, d => d.Source.Equals(TRect.sRects[(int)type]) && d.Destination.X == column);
            }
        }

        [Fact]
        public void NewFallingGroupStartsWithoutFastFall()
        {
            // A board's falling group, taken from a fresh TPlayer without running a game.
            TGemGroup group = new TPlayer().Grid.FallingGemGroup;
            group.IsFastFalling = true;
            group.Reset();
            Assert.False(group.IsFastFalling);
        }
    }
}
