using System.IO;
using System.Linq;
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
                driver.WaitFor<TTittleState>();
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
    }
}
