using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Burst.Game;
using ObneBex;
using ObneBex.Game;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObneBex.Tests
{
    /// <summary>
    /// Starts MainGame as Program does, with HOME in a new temporary folder, and steps it frame
    /// by frame with keys and pads held through the stand-in's InputState.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        public readonly MainGame Game;
        public readonly string Home;

        public GameDriver(string saveFile = null)
        {
            Home = Path.Combine(Path.GetTempPath(), "gems-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            if (saveFile != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
                File.WriteAllText(SavePath, saveFile);
            }
            InputState.Reset();
            TSaveData.HasLoaded = false;
            Game = new MainGame("Gems");
        }

        public string SavePath
        {
            get { return Path.Combine(Home, "SavedGames", "AltarOfGems", "hs.sav"); }
        }

        public TGameState State
        {
            get { return Game.GameStateManager.ActiveGameState; }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.Tick();
        }

        /// <summary>
        /// Holds the names for one frame, then lets go for a frame.
        /// </summary>
        public void Press(params string[] names)
        {
            InputState.Hold(names);
            Game.Tick();
            InputState.Hold();
            Game.Tick();
        }

        /// <summary>
        /// Steps until the active state is a T and its fade in is over.
        /// </summary>
        public T WaitFor<T>(int maxFrames = 200) where T : TGameState
        {
            for (int i = 0; i < maxFrames; i++)
            {
                Game.Tick();
                if (State is T && State.IsEndEntering())
                    return (T)State;
            }
            throw new Xunit.Sdk.XunitException("Expected " + typeof(T).Name + ", got " + State.GetType().Name);
        }

        /// <summary>
        /// Reads a private field of a screen or other game object, declared on it or a base class.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new ArgumentException(name);
        }

        public string[] DrawnTexts()
        {
            return Game.GraphicsDevice.Draws.Where(d => d.Text != null).Select(d => d.Text).ToArray();
        }

        public void Dispose()
        {
            Game.Dispose();
            InputState.Reset();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
