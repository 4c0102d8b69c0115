/*
 * Base for particle systems that draw through an XNA effect: it holds the graphics device, content
 * manager, effect, texture, blend and depth settings and a list of emitters, and tracks how many
 * of a fixed number of particle slots are in use. Update forwards the frame time to every attached
 * emitter, and AddEmitter gives each emitter a reference back to this system. Draw, AddParticle
 * and Reset are meant to be overridden; this class itself only counts slots and pushes texture and
 * sun settings into the effect when they change.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Burst.Graphics
{
    public abstract class TParticleSystem
    {
        protected GraphicsDevice mGraphicsDevice;
        protected ContentManager mContentManager;
        protected VertexDeclaration mVertexDeclaration;

        protected bool mIsDepthBufferEnabled = false;
        
        protected Effect mEffect;
        protected Texture2D mTexture;
        protected bool mIsNormalMapped = false;

        protected BlendFunction mBlendFunction = BlendFunction.Max;
        protected Blend mSourceBlend = Blend.One;
        protected Blend mDestinationBlend = Blend.One; 
        
        protected Vector3 mSunDirection = Vector3.Down;

        protected List<TParticleEmitter> mEmitters = new List<TParticleEmitter>();

        /// <summary>
        /// Slot capacity; 10000 unless the three-argument constructor or MaxParticle sets another
        /// value.
        /// </summary>
        protected int mMaxParticle = 10000;
        /// <summary>
        /// mAvailableStartIndex is the first free slot and mCurrentParticle the count of live
        /// particles; Reset sets both back to zero.
        /// </summary>
        protected int mAvailableStartIndex = 0;
        protected int mCurrentParticle = 0;

        public TParticleSystem(GraphicsDevice graphicsDevice, ContentManager contentManager) 
        {
            mGraphicsDevice = graphicsDevice;
            mContentManager = contentManager;
        }

        /// <summary>
        /// The capacity is stored here, before a derived constructor body runs, so a derived class
        /// can size its arrays from mMaxParticle.
        /// </summary>
        public TParticleSystem(GraphicsDevice graphicsDevice, ContentManager contentManager, int maxParticle)
        {
            mGraphicsDevice = graphicsDevice;
            mContentManager = contentManager;
            mMaxParticle = maxParticle;
        }


        public virtual void Update(float dt)
        {
            foreach (TParticleEmitter emitter in mEmitters)
            {
                emitter.Update(dt);
            }
        }

        /// <summary>
        /// Does nothing here; a derived system issues its own draw calls.
        /// </summary>
        public virtual void Draw(ref Matrix view, ref Matrix projection)
        {
        }

        /// <summary>
        /// Both overloads do nothing here; a derived system stores the particle when a slot is
        /// free.
        /// </summary>
        public virtual void AddParticle(
            TParticleEmitter emitter,
            ref Vector3 position,
            ref Vector4 color,
            float size,
            ref Vector3 velocity,
            ref Vector3 acceleration,
            float lifeTime)
        {
        }

        public virtual void AddParticle(
            TParticleEmitter emitter,
            ref Vector3 position,
            ref Vector4 color,
            float size,
            float angularSpeed,
            ref Vector3 velocity,
            ref Vector3 acceleration,
            float lifeTime)
        {
        }

        public virtual void Reset()
        {
            mCurrentParticle = 0;
            mAvailableStartIndex = 0;
        }

        public void AddEmitter(TParticleEmitter emitter)
        {
            mEmitters.Add(emitter);
            emitter.ParticleSystem = this;
        }

        public void RemoveEmitter(TParticleEmitter emitter)
        {
            // The back-reference is cleared before the emitter leaves the list, mirroring
            // AddEmitter.
            emitter.ParticleSystem = null;
            mEmitters.Remove(emitter);
        }

        public bool HasAvailableParticle()
        {
            // Compares with != rather than <, so the result relies on the count never passing
            // mMaxParticle; e.g. capacity 10000 with 10000 live particles gives false.
            if (mCurrentParticle != mMaxParticle)
            {
                return true;
            }

            return false;
        }

        public int GetNumberOfAvailableParticles()
        {
            return (mMaxParticle - mCurrentParticle);
        }

        public int MaxParticle
        {
            get { return mMaxParticle; }
            // Changing the capacity calls the virtual Reset, which in a derived class may
            // reallocate its particle storage, so all live particles are lost.
            set
            {
                mMaxParticle = value;
                Reset();
            }
        }

        public int CurrentParticle
        {
            get { return mCurrentParticle; }
        }


        public BlendFunction AlphaBlendFunction
        {
            get { return mBlendFunction; }
            set { mBlendFunction = value; }
        }


        public Blend SrcBlend
        {
            get { return mSourceBlend; }
            set { mSourceBlend = value; }
        }


        public Blend DestBlend
        {
            get { return mDestinationBlend; }
            set { mDestinationBlend = value; }
        }


        public bool IsDepthBufferEnabled
        {
            get { return mIsDepthBufferEnabled; }
            set { mIsDepthBufferEnabled = value; }
        }

        public Effect CurrentEffect
        {
            get { return mEffect; }
            set { mEffect = value; }
        }

        public Texture2D DiffuseTexture
        {
            get 
            { return mTexture; }
            // Also pushes the texture into the effect's "particleTexture" parameter, so mEffect
            // must already be set.
            set 
            { 
                mTexture = value;
                mEffect.Parameters["particleTexture"].SetValue(mTexture);
            }
        }

        public bool IsNormalMapped
        {
            get { return mIsNormalMapped; }
            // The sun direction is sent to the effect only when mapping is turned on; turning it
            // off leaves the last value in the effect.
            set 
            {
                mIsNormalMapped = value;
                if (IsNormalMapped)
                {
                    mEffect.Parameters["sunDirection"].SetValue(mSunDirection);
                }
            }
        }


        public Vector3 SunDirection
        {
            get { return mSunDirection; }
            // Sent to the effect at once only while normal mapping is on; otherwise it is stored
            // and sent when IsNormalMapped becomes true.
            set
            {
                mSunDirection = value;
                if (IsNormalMapped)
                {
                    mEffect.Parameters["sunDirection"].SetValue(mSunDirection);
                }
            }
        }
    }
}
