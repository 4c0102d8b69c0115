// Stand-in for XNA Framework 3.1 (not served by any registry): the Game loop, driven by stdin or by Tick().
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsDeviceManager;
        readonly GameTime gameTime = new GameTime();
        bool initialized, contentLoaded, exiting;

        public Game()
        {
            Components = new GameComponentCollection();
            Content = new ContentManager(Services, "Content");
        }

        public GameWindow Window { get; } = new GameWindow();
        public GameComponentCollection Components { get; }
        public GameServiceContainer Services { get; } = new GameServiceContainer();
        public ContentManager Content { get; }
        public GraphicsDevice GraphicsDevice { get { return graphicsDeviceManager?.GraphicsDevice; } }
        /// <summary>
        /// Always true here; in XNA it is false while the game window lacks focus.
        /// </summary>
        public bool IsActive { get { return true; } }

        public void Exit() { exiting = true; }

        /// <summary>
        /// Unlike XNA's window loop, this paces frames at 60 a second and each frame holds the keys
        /// named on one console line; a line holding a number n holds nothing for n frames, and
        /// after the end of input nothing stays held until Exit.
        /// </summary>
        public void Run()
        {
            EnsureInitialized();
            long frameTicks = Stopwatch.Frequency / 60, next = Stopwatch.GetTimestamp();
            int emptyFrames = 0;
            bool inputEnded = false;
            while (!exiting)
            {
                if (emptyFrames > 0) emptyFrames--;
                else if (!inputEnded) emptyFrames = ReadInputLine(ref inputEnded);
                long now = Stopwatch.GetTimestamp();
                gameTime.IsRunningSlowly = now - next > frameTicks;
                if (now - next > frameTicks * 15) next = now;
                Frame();
                next += frameTicks;
                long wait = next - Stopwatch.GetTimestamp();
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds((double)wait / Stopwatch.Frequency));
            }
        }

        // Reads one line for this frame; returns how many further empty frames it asks for.
        static int ReadInputLine(ref bool inputEnded)
        {
            while (true)
            {
                string line = Console.In.ReadLine();
                if (line == null) { inputEnded = true; InputState.Hold(); return 0; }
                string trimmed = line.Trim();
                if (int.TryParse(trimmed, out int count) && count >= 0)
                {
                    InputState.Hold();
                    if (count == 0) continue;
                    return count - 1;
                }
                try { InputState.Hold(trimmed.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)); }
                catch (ArgumentException e) { Console.Error.WriteLine(e.Message); InputState.Hold(); }
                return 0;
            }
        }

        public void Tick()
        {
            EnsureInitialized();
            Frame();
        }

        void EnsureInitialized()
        {
            if (initialized) return;
            initialized = true;
            Initialize();
            OnActivated(this, EventArgs.Empty);
        }

        void Frame()
        {
            gameTime.Advance();
            // Components update here before Update, whether or not an override calls base.Update;
            // in XNA they are updated by the base body of Game.Update.
            for (int i = 0; i < Components.Count; i++)
                if (Components[i].Enabled) Components[i].Update(gameTime);
            Update(gameTime);
            graphicsDeviceManager?.GraphicsDevice?.BeginFrame();
            Draw(gameTime);
        }

        protected virtual void Initialize()
        {
            graphicsDeviceManager?.CreateDevice();
            Components.InitializeAll();
            contentLoaded = true;
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }
        protected virtual void OnActivated(object sender, EventArgs args) { }
        protected virtual void OnDeactivated(object sender, EventArgs args) { }

        public void Dispose()
        {
            if (!contentLoaded) return;
            contentLoaded = false;
            UnloadContent();
        }
    }
}
