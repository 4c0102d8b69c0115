// Stand-in for XNA Framework 3.1 (not served by any registry): XACT audio objects that keep their state and make no sound.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine
    {
        /// <summary>
        /// Ignores the settings file and makes no sound; XNA's AudioEngine reads the XACT settings
        /// file named here.
        /// </summary>
        public AudioEngine(string settingsFile) { }
        public void Update() { }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { }
    }

    public class SoundBank
    {
        internal readonly List<Cue> Playing = new List<Cue>();
        public SoundBank(AudioEngine audioEngine, string filename) { }

        public Cue GetCue(string name) { return new Cue(this, name); }
        public void PlayCue(string name) { GetCue(name).Play(); }
    }

    public enum AudioStopOptions { Immediate }

    public class Cue : IDisposable
    {
        readonly SoundBank bank;
        internal readonly string Name;
        internal Cue(SoundBank bank, string name) { this.bank = bank; Name = name; }

        public bool IsStopped { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Play()
        {
            if (IsDisposed) throw new ObjectDisposedException("Cue");
            IsStopped = false;
            if (!bank.Playing.Contains(this)) bank.Playing.Add(this);
        }

        public void Stop(AudioStopOptions options)
        {
            IsStopped = true;
            bank.Playing.Remove(this);
        }

        /// <summary>
        /// Does nothing here; in XNA it places the cue in 3D relative to the listener.
        /// </summary>
        public void Apply3D(AudioListener listener, AudioEmitter emitter) { }

        public void Dispose()
        {
            IsDisposed = true;
            IsStopped = true;
            bank.Playing.Remove(this);
        }
    }

    public class AudioListener { }

    public class AudioEmitter
    {
        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
    }
}
