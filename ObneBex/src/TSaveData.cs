/*
 * Keeps one shared high-score record. The static constructor starts it fresh, Save writes it out,
 * and Load reads it from storage the first time it is called.
 */
using Microsoft.Xna.Framework.Storage;

namespace ObneBex.Game
{
    public static class TSaveData
    {
        public static THighScoreData HighScoreData;

        public static bool HasLoaded;

        static TSaveData()
        {
            HighScoreData = THighScoreData.CreateSaveData();
            HasLoaded = false;
        }
        public static void Save(StorageDevice device, string fileName)
        {
            THighScoreData.SaveHighScores(device, HighScoreData, fileName);
        }

        public static void Load(StorageDevice device, string filename)
        {
            // Every call after the first skips reading, so changes made to the record in memory
            // after the first load are not replaced by the stored copy.
            if (!HasLoaded)
            {                
                HighScoreData = THighScoreData.LoadHighScores(device, filename);                
            }

            HasLoaded = true;
        }
    }
}
