// Stand-in for XNA Framework 3.1 (not served by any registry): MediaPlayer and Song, which keep their state and make no sound.
namespace Microsoft.Xna.Framework.Media
{
    public sealed class Song
    {
        internal readonly string Name;
        internal Song(string name) { Name = name; }
    }

    public static class MediaPlayer
    {
        internal static Song Current { get; private set; }
        public static float Volume { get; set; } = 1f;
        public static bool IsRepeating { get; set; }
        public static void Play(Song song) { Current = song; }
        public static void Stop() { Current = null; }
    }
}
