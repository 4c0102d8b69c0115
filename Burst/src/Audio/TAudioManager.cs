using System.Collections.Generic;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Burst.Audio
{
    /// <summary>
    /// A class with static members to manage all audio in the game.
    /// </summary>
    public class TAudioManager
    {
        
        /// <summary>
        /// XNA Audio engine.
        /// </summary>
        private static AudioEngine mAudioEngine;

        /// <summary>
        /// Wave bank loaded from the audio folder.
        /// </summary>
        private static WaveBank mWaveBank;

        /// <summary>
        /// Sound bank loaded from the audio folder.
        /// </summary>
        private static SoundBank mSoundBank;


        /// <summary>
        /// Currently played background music.
        /// </summary>
        private static Cue mBackgroundMusic = null;


        /// <summary>
        /// XNA AudioListener.  Currently one audio listener for the whole game.
        /// </summary>
        private static AudioListener mAudioListener = new AudioListener();

        /// <summary>
        /// A list of emitters and cues currently in use.
        /// These entries are necessary to prevent the CLR from garbage collecting an audio emitter/listener
        /// that is attached to one or more cues.  If the CLR garbage collects an emitter or listener while a cue has a reference
        /// to it, XACT will crash.
        /// </summary>
        private static List<TCue3D> mActive3DCues = new List<TCue3D>();

        /// <summary>
        /// Pool of finished 3d cue entries for reuse.
        /// </summary>
        private static Stack<TCue3D> m3DCuePool = new Stack<TCue3D>();
        /// <summary>
        /// Pairs a cue with the emitter it was played from, so the emitter stays referenced for as
        /// long as the cue is in the active list.
        /// </summary>
        private class TCue3D
        {
            public Cue mCue;
            public AudioEmitter mEmitter;    
            /// <summary>
            /// The manager's own emitter for the Vector3 overload, never one a caller passed in.
            /// </summary>
            public AudioEmitter mOwnEmitter;
        }

        /// <summary>
        /// Init Audio Engine.
        /// </summary>
        public static void Init(string folder, 
                                string audioEngine,
                                string waveBank,
                                string soundBank)
        {
            // Paths are made by plain concatenation, so folder must already end with its
            // separator.
            mAudioEngine = new AudioEngine(folder + audioEngine);
            // The wave bank and sound bank both need the engine, so the engine must be created
            // first.
            mWaveBank = new WaveBank(mAudioEngine, folder + waveBank);
            mSoundBank = new SoundBank(mAudioEngine, folder + soundBank);
        }


        /// <summary>
        /// Dispose any cues that are done playing.
        /// </summary>
        public static void Update()
        {
            // The engine must be updated every frame for cues to advance and report IsStopped.
            mAudioEngine.Update();

            // The index only moves forward when nothing is removed, so RemoveAt never skips the
            // entry that slides into slot i.
            for (int i = 0; i < mActive3DCues.Count; )
            {
                if (mActive3DCues[i].mCue.IsStopped)
                {
                    //Remove the cue from the list
                    mActive3DCues[i].mCue.Dispose();
                    // The pooled entry keeps its own emitter, and the Vector3 overload of PlayCue3D
                    // reuses it instead of allocating a new one.
                    m3DCuePool.Push(mActive3DCues[i]);
                    mActive3DCues.RemoveAt(i);
                }
                else
                {
                    // The emitter or listener may have moved since the last frame, so 3D data is
                    // reapplied for every cue that is still playing.
                    mActive3DCues[i].mCue.Apply3D(mAudioListener, mActive3DCues[i].mEmitter);
                    i++;
                }
            }
        }


        /// <summary>
        /// Play a 2d sound.
        /// </summary>
        public static void PlayCue2D(Sounds sound)
        {
            // The enum member's name is used as the cue name, so enum names must match the sound
            // bank's cue names exactly.
            mSoundBank.PlayCue(sound.ToString());
        }
        public static void PlayCue2D(string soundName)
        {
            mSoundBank.PlayCue(soundName);
        }

        /// <summary>
        /// Returns a pooled entry when there is one, otherwise a new one. A pooled entry still
        /// holds its old, disposed cue and old emitter until the caller overwrites them.
        /// </summary>
        private static TCue3D CreateCue3D()
        {
            TCue3D pCue = null;
            if (m3DCuePool.Count > 0)
            {
                pCue = m3DCuePool.Pop();
            }
            else
            {
                pCue = new TCue3D();
            }
            return pCue;
        }

        /// <summary>
        /// Play a 3d sound from the given emitter.
        /// The cue is kept and its 3d data is applied again on every Update until it stops.
        /// </summary>
        public static void PlayCue3D(Sounds sound, AudioEmitter emitter)
        {
            TCue3D pCue = CreateCue3D();
            pCue.mCue = mSoundBank.GetCue(sound.ToString());
            // The caller's emitter is kept by reference, so later changes to it move the sound on
            // the next Update.
            pCue.mEmitter = emitter;

            // 3D data is applied before Play so the cue does not start with default positioning.
            pCue.mCue.Apply3D(mAudioListener, pCue.mEmitter);
            pCue.mCue.Play();
            
            mActive3DCues.Add(pCue);
        }

        public static void PlayCue3D(Sounds sound, Vector3 position)
        {
            TCue3D pCue = CreateCue3D();
            pCue.mCue = mSoundBank.GetCue(sound.ToString());
            // A recycled entry may hold an emitter that a caller passed to the other overload, so
            // the entry's own emitter is used and that one is left untouched.
            if (pCue.mOwnEmitter == null)
            {
                pCue.mOwnEmitter = new AudioEmitter();
            }
            pCue.mEmitter = pCue.mOwnEmitter;

            pCue.mEmitter.Position = position;
            pCue.mEmitter.Velocity = Vector3.Zero;
            pCue.mEmitter.Forward = Vector3.Forward;
            pCue.mEmitter.Up = Vector3.Up;

            pCue.mCue.Apply3D(mAudioListener, pCue.mEmitter);
            pCue.mCue.Play();
            mActive3DCues.Add(pCue);
        }

        public static AudioListener AudioListener
        {
            get { return mAudioListener; }
        }

        /// <summary>
        /// Play background music of Sounds enum.
        /// </summary>
        public static void PlayMusic(Sounds sound)
        {
            // Any current music is stopped first, so only one background cue plays at a time.
            StopMusic();
            mBackgroundMusic = mSoundBank.GetCue(sound.ToString());
            mBackgroundMusic.Play();
        }

        public static void PlayMusic(string sound)
        {
            StopMusic();

            mBackgroundMusic = mSoundBank.GetCue(sound);
            mBackgroundMusic.Play();
        }

        /// <summary>
        /// Stop whatever background music is currently playing.
        /// </summary>
        public static void StopMusic()
        {
            // Skips music that was never started or that has already been disposed.
            if (mBackgroundMusic != null && !mBackgroundMusic.IsDisposed)
            {
                mBackgroundMusic.Stop(AudioStopOptions.Immediate);
                mBackgroundMusic.Dispose();

                //We're done with the sound, set null just to make sure
                mBackgroundMusic = null;
            }
        }
    }
}
