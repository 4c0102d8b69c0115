/*
 * Holds the saved high-score table, tower clear levels and altar grades in one serializable
 * struct, and reads and writes it as XML in a storage container named by TArcadeState.sTitleName.
 * When no file exists, LoadHighScores falls back to CreateSaveData and saves those defaults before
 * returning them. All data are public fields, so XmlSerializer can write and read them.
 */
namespace ObneBex.Game
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Storage;


    [Serializable]
    public struct THighScoreData
    {
        public string[] PlayerNames;
        public double[] Scores;
        public int Count;


        // clear levels
        public int[] TowerClearLevel;

        // altar high score
        public int[] AltarOfComboGrade;
        public int[] AltarOfScoreGrade;
        public int[] AltarOfGemGrade;
        public int[] AltarOfEndGrade;



        /// <summary>
        /// Sizes the name and score arrays to count, and the clear-level array to
        /// TAltarType.TypeCount; each altar grade array gets TAdvState.sMaxLevel entries. All
        /// arrays start zeroed, so no tower counts as cleared.
        /// </summary>
        public THighScoreData(int count)
        {
            PlayerNames = new string[count];
            Scores = new double[count];
            Count = count;



            this.TowerClearLevel = new int[(int)TAltarType.TypeCount];


            this.AltarOfComboGrade = new int[TAdvState.sMaxLevel];
            this.AltarOfScoreGrade = new int[TAdvState.sMaxLevel];
            this.AltarOfGemGrade = new int[TAdvState.sMaxLevel];
            this.AltarOfEndGrade = new int[TAdvState.sMaxLevel];
        }


        /// <summary>
        /// FileMode.Create replaces any existing file, so each save rewrites the whole table. The
        /// finally block closes the stream and disposes the container even if serialization throws.
        /// </summary>
        public static void SaveHighScores(StorageDevice device, THighScoreData data, string fileName)
        {
            // Open a storage container.
            StorageContainer container = device.OpenContainer(TArcadeState.sTitleName);

            // Get the path of the save game.
            string filename = Path.Combine(container.Path, fileName);

            FileStream stream = null;
            try
            {
                // Open the file, creating it if necessary.
                stream = File.Open(filename, FileMode.Create);
                // Convert the object to XML data and put it in the stream.
                XmlSerializer serializer = new XmlSerializer(typeof(THighScoreData));
                serializer.Serialize(stream, data);
            }
            finally
            {
                // Close the file.
                if (stream != null)
                    stream.Close();

                // Dispose the container, to commit changes.
                container.Dispose();
            }
        }


        public static THighScoreData LoadHighScores(StorageDevice device, string filename)
        {
            // Open a storage container.
            StorageContainer container = device.OpenContainer(TArcadeState.sTitleName);

            // Check to see whether the save exists.
            if (!File.Exists(Path.Combine(container.Path, filename)))
            {
                // If not, close the storage container and return
                container.Dispose();


                // The container used for the existence check is already disposed at this point;
                // SaveHighScores opens its own container to write the defaults.
                THighScoreData tHighScoreData = CreateSaveData();
                SaveHighScores(device, tHighScoreData, filename);
                return tHighScoreData;
            }
            else
            {
                // Open the file.
                FileStream stream = File.Open(Path.Combine(container.Path, filename), FileMode.Open, FileAccess.Read);

                THighScoreData data;
                try
                {
                    // Read the data from the file.
                    XmlSerializer serializer =
                        new XmlSerializer(typeof(THighScoreData));
                    // A malformed file makes Deserialize throw. The finally block still closes the
                    // stream and the container, and the exception reaches the caller.
                    data = (THighScoreData)serializer.Deserialize(stream);
                }
                finally
                {
                    // Close the file.
                    stream.Close();

                    // Dispose the container, to commit changes.
                    container.Dispose();
                }


                return data;
            }



            
        }

        public static THighScoreData CreateSaveData()
        {
            // Default table of ten entries with scores in descending order, so index 0 holds the
            // top score. Clear levels and altar grades stay zero.
            THighScoreData data = new THighScoreData(10);

            string[] playerNames = 
            {
                "Aster",
                "Brin",
                "Corvo",
                "Dalia",
                "Eron",
                "Fenn",
                "Gale",
                "Hollis",
                "Ivo",
                "Juno",
                
            };

            double[] scores =
            {
                288520,
                287321,
                134752,
                114129,
                77675,
                45712,
                26281,
                20175,
                15732,
                11520,
            };

            // Copies exactly ten entries, matching the count passed to the constructor.
            for (int index = 0; index < 10; ++index)
            {
                data.PlayerNames[index] = playerNames[index];
                data.Scores[index] = scores[index];
            }


            return data;
        }
    }
}
