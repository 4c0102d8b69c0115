/*
 * Starts the game through GameDriver and checks what the title leads to: the default high-score
 * table written to the save file and loaded, the title screen's drawing, the record screen built
 * from a supplied save, menu moves into and out of modes, cooperate play needing two pads, and
 * Exit ending Run. Each test makes its own driver inside a using block, so every run starts from a
 * fresh game and save path. Input goes in as named key or pad presses, and the results are read
 * from the active state, the drawn texts and the recorded draws.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ObneBex.Game;

namespace ObneBex.Tests
{
    public class TitleTests
    {
        [Fact]
        public void GameStartsToTheTitleAndWritesTheDefaultTable()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.WaitFor<TTitleState>();
                // TSaveData is static, so these checks read whatever the game loaded at start; the
                // save file on disk and the loaded table must agree on the first entry.
                Assert.True(TSaveData.HasLoaded);
                Assert.Contains("<string>Aster</string>", File.ReadAllText(driver.SavePath));
                Assert.Equal("Aster", TSaveData.HighScoreData.PlayerNames[0]);
                Assert.Equal(288520, TSaveData.HighScoreData.Scores[0]);

                var draws = driver.Game.GraphicsDevice.Draws;
                Assert.Contains(draws, d => d.Texture == "Background/Bkgd_title");
                // The title logo and the five menu entries are drawn from the interface sheet.
                foreach (TRect.TRectType type in new[] { TRect.TRectType.Title, TRect.TRectType.Arcade,
                    TRect.TRectType.Versus, TRect.TRectType.Adventure, TRect.TRectType.HighestScores, TRect.TRectType.Exit })
                    Assert.Contains(draws, d => d.Source.Equals(TRect.sRects[(int)type]));
            }
        }

        [Fact]
        public void RecordShowsTheSavedTableRowByRowAndLeadsBack()
        {
            // Ten entries, N0 to N9, with scores falling from 1000 (i = 0) to 991 (i = 9); the
            // driver receives this XML as its save contents.
            string names = string.Concat(Enumerable.Range(0, 10).Select(i => "<string>N" + i + "</string>"));
            string scores = string.Concat(Enumerable.Range(0, 10).Select(i => "<double>" + (1000 - i) + "</double>"));
            using (GameDriver driver = new GameDriver("<?xml version=\"1.0\"?><THighScoreData><PlayerNames>" + names +
                "</PlayerNames><Scores>" + scores + "</Scores><Count>10</Count></THighScoreData>"))
            {
                driver.WaitFor<TTitleState>();
                // Three Downs move the menu cursor three entries before Enter opens the record
                // screen.
                driver.Press("Down");
                driver.Press("Down");
                driver.Press("Down");
                driver.Press("Enter");
                driver.WaitFor<TShowResultState>();
                // Only the ten names are drawn as text, in table order.
                Assert.Equal(Enumerable.Range(0, 10).Select(i => "N" + i), driver.DrawnTexts());
                Assert.Contains(driver.Game.GraphicsDevice.Draws, d => d.Source.Equals(TRect.sRects[(int)TRect.TRectType.FrameCenter]));

                // Each press lands one more row; after the last row a press goes back.
                for (int i = 0; i < 11 && driver.State is TShowResultState; i++)
                    driver.Press("Z");
                driver.Press("Enter");
                driver.WaitFor<TTitleState>();
            }
        }

        [Fact]
        public void TitleMenuMovesBacksOutOfArcadeAndKeepsCooperateForTwoPads()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.WaitFor<TTitleState>();
                // Enter opens the first entry, and Escape after 60 frames backs out to the title;
                // then Down, Down, Up leaves the cursor one entry lower, which opens versus setup.
                driver.Press("Enter");
                driver.Frames(60);
                driver.Press("Escape");
                driver.Press("Down");
                driver.Press("Down");
                driver.Press("Up");
                driver.Press("Enter");
                driver.WaitFor<TVersusSetupState>();
            }
            // Cooperate is chosen with one pad (disabled: the title stays), then with two.
            foreach (string[] pads in new[] { new[] { "Pad1" }, new[] { "Pad1", "Pad2" } })
                using (GameDriver driver = new GameDriver())
                {
                    // The bare pad names are pressed before the title so that it starts with one
                    // or two pads.
                    driver.Press(pads);
                    driver.WaitFor<TTitleState>();
                    driver.Press("Pad1.A");
                    driver.Frames(60);
                    driver.Press("Pad1.DPadDown");
                    driver.Press("Pad1.A");
                    driver.Frames(30);
                    // Only the two-pad run may reach TArcadeState; with one pad the cooperate
                    // entry does nothing.
                    Assert.Equal(pads.Length == 2, driver.State is TArcadeState);
                }
        }

        [Fact]
        public void ExitEndsTheRun()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Scripted lines are fed to standard input for the run to read.
                Console.SetIn(new StringReader("30\nDown\n\nDown\n\nDown\n\nDown\n\nEnter\n"));
                // Run executes on a task, so a run that never returns fails the 30 second wait
                // instead of blocking the test.
                Assert.True(Task.Run(() => driver.Game.Run()).Wait(TimeSpan.FromSeconds(30)));
            }
        }
    }
}
