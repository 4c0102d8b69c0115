// Stand-in for XNA Framework 3.1 (not served by any registry): GameTime, GameWindow, GameServiceContainer, PlayerIndex.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        long frames;
        internal GameTime() { }
        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
        public bool IsRunningSlowly { get; internal set; }

        internal void Advance()
        {
            frames++;
            TotalGameTime = TimeSpan.FromTicks(frames * TimeSpan.TicksPerSecond / 60);
            ElapsedGameTime = TotalGameTime - TimeSpan.FromTicks((frames - 1) * TimeSpan.TicksPerSecond / 60);
        }
    }

    public class GameWindow
    {
        internal GameWindow() { }
        public string Title { get; set; } = string.Empty;
    }

    public class GameServiceContainer : IServiceProvider
    {
        /// <summary>
        /// Always null; XNA's container returns the provider added for the type, and this stub has
        /// no AddService.
        /// </summary>
        public object GetService(Type serviceType) { return null; }
    }

    public enum PlayerIndex { One, Two, Three, Four }
}
