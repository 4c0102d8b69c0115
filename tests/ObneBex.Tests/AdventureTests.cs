/*
 * Drives adventure mode through GameDriver and the real save file. OpenScoreAltar and
 * ClearFocusedLevel walk the menus and finish a level by raising the player's score through
 * reflection. One test checks what a clear writes to hs.sav after Save And Return To Map. The
 * other writes a prepared save first, then checks which levels the altar enables and that
 * replaying an earlier level leaves the saved progress alone.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using ObneBex.Game;

namespace ObneBex.Tests
{
    public class AdventureTests
    {
        /// <summary>
        /// Index into TowerClearLevel for the Score altar, taken from the enum's integer value.
        /// </summary>
        const int Score = (int)TAltarType.Score;

        // Title, Adventure, then the map's first altar (Score) opens its level choice.
        static void OpenScoreAltar(GameDriver d)
        {
            d.WaitFor<TTitleState>();
            d.Press("Down"); d.Press("Down"); d.Press("Enter");
            d.WaitFor<TAdvMapState>();
            d.Press("Enter");
            d.WaitFor<TAltarSetupState>();
        }

        // Starts the focused level and meets its score goal once the countdown is over.
        static void ClearFocusedLevel(GameDriver d)
        {
            d.Press("Enter");
            TAdvState level = d.WaitFor<TAdvState>();
            d.Frames(300);
            // mPlayer is private, so it is read by reflection through GameDriver.Field, which also
            // searches base classes.
            TPlayer player = GameDriver.Field<TPlayer>(level, "mPlayer");
            player.InitScore(2000);
            d.Frames(120);
        }

        static Color TextColor(GameDriver d, string text)
        {
            // Takes the colour of the first recorded draw whose text matches exactly. First throws
            // when nothing drew that text, which fails the test instead of giving a default
            // colour.
            return d.Game.GraphicsDevice.Draws.First(x => x.Text == text).Color;
        }

        [Fact]
        public void ClearedLevelSavesItsGradeAndProgress()
        {
            using (GameDriver d = new GameDriver())
            {
                OpenScoreAltar(d);
                ClearFocusedLevel(d);
                Assert.Contains("Congratulations!", d.DrawnTexts());
                // The result screen must draw the sprite rectangle for grade A.
                Assert.Contains(d.Game.GraphicsDevice.Draws, x => x.Source.Equals(TRect.sRects[(int)TRect.TRectType.A]));

                d.Press("Down"); d.Press("Down"); d.Press("Enter"); // Save And Return To Map
                d.WaitFor<TAdvMapState>();
                using (FileStream file = File.OpenRead(d.SavePath))
                {
                    var saved = (THighScoreData)new XmlSerializer(typeof(THighScoreData)).Deserialize(file);
                    // After one clear of the first level the Score altar's progress is 1.
                    Assert.Equal(1, saved.TowerClearLevel[Score]);
                    // The test expects the first level's grade, drawn as A above, to be stored as
                    // 4 at index 0.
                    Assert.Equal(4, saved.AltarOfScoreGrade[0]);
                }
            }
        }

        [Fact]
        public void LevelChoiceEnablesLevelsFromTheSaveAndReplayKeepsThem()
        {
            // A save that has three Score levels cleared and grade 2 on the first level.
            THighScoreData data = THighScoreData.CreateSaveData();
            data.TowerClearLevel[Score] = 3;
            data.AltarOfScoreGrade[0] = 2;
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(THighScoreData)).Serialize(xml, data);

            // StringWriter writes an XML declaration that names utf-16. GameDriver writes the text
            // with File.WriteAllText, which uses UTF-8, so the declaration is changed to match the
            // file's bytes before it is deserialized.
            using (GameDriver d = new GameDriver(xml.ToString().Replace("utf-16", "utf-8")))
            {
                OpenScoreAltar(d);
                // With three levels cleared, Levels 1 to 4 are expected to share the enabled
                // colour, and Level 5 must be drawn differently.
                Assert.Equal(TextColor(d, "Level 1"), TextColor(d, "Level 4"));
                Assert.NotEqual(TextColor(d, "Level 1"), TextColor(d, "Level 5"));
                // The saved grade 2 must show as the C rectangle.
                Assert.Contains(d.Game.GraphicsDevice.Draws, x => x.Source.Equals(TRect.sRects[(int)TRect.TRectType.C]));

                // Clearing level 1 again keeps the level reached.
                ClearFocusedLevel(d);
                // The saved progress stays at 3 and does not drop to 1 after the replay.
                Assert.Equal(3, TSaveData.HighScoreData.TowerClearLevel[Score]);
            }
        }
    }
}
