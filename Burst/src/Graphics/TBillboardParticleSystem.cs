/*
 * Simulates particles on the CPU and expands each live particle into six vertices (two triangles
 * with their own texture corners) for the billboard effect to draw. Live particles sit packed at
 * the front of mParticles up to mAvailableStartIndex: AddParticle appends at that index, and
 * Update swaps each dead particle with the last live one. Update runs the particles, then the
 * emitters, then rebuilds the vertex array, so Draw shows what the last Update produced. The
 * effect is a clone with its own parameters, and the property setters write into it directly.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Burst.Scene;

namespace Burst.Graphics
{
    /// <summary>
    /// particle system using billboard, faster than normal particle systems, but required bigger memory
    /// </summary>
    public class TBillboardParticleSystem : TParticleSystem
    {
        #region Members

        #region Const

        #region Static
        /// <summary>
        /// Texture corners for the six vertices of one particle, indexed by vertex number 0 to 5.
        /// The triangles (0,0),(0,1),(1,0) and (0,1),(1,0),(1,1) together cover the unit square.
        /// </summary>
        public static Vector2[] sBillboardTexcoords = new Vector2[]
        {new Vector2(0,0), new Vector2(0,1), new Vector2(1,0),
         new Vector2(0,1), new Vector2(1,0), new Vector2(1,1)};
        #endregion

        #endregion

        #region Variable

        #region Array
        /// <summary>
        /// Vertex array built on the CPU with six entries per particle slot. Entry i*6+j holds
        /// particle i with corner j.
        /// </summary>
        private TBillboardParticleBase[] mBaseParticles = null;
        /// <summary>
        /// Simulation state; only indices below mAvailableStartIndex are live.
        /// </summary>
        private TBillboardParticle[] mParticles = null;
        #endregion

        #region Basic
        private bool mIsTrailMode = false;
        private float mTrailLength = 1.0f;
        #endregion

        #endregion

        #endregion

        #region Constructors

        public TBillboardParticleSystem(GraphicsDevice graphicsDevice, ContentManager contentManager) :
            base(graphicsDevice, contentManager)
        {
            mVertexDeclaration = new VertexDeclaration(mGraphicsDevice, TBillboardParticleBase.VertexElements);
            // The vertex array gets six slots per particle, so a mMaxParticle of 1000 gives 6000
            // vertices.
            mBaseParticles = new TBillboardParticleBase[mMaxParticle * 6];
            mParticles = new TBillboardParticle[mMaxParticle];
            mTexture = mContentManager.Load<Texture2D>("Texture//Particle//Particle");
            // Cloning gives this system its own parameter values, so setting Texture, IsTrailMode
            // or TrailLength does not change other users of the loaded effect.
            mEffect = mContentManager.Load<Effect>("Effect//Billboard").Clone(mGraphicsDevice);
            mEffect.Parameters["Texture"].SetValue(mTexture);
            // Going through the property writes the initial value into the effect parameter as
            // well as into the field.
            IsTrailMode = false;
        }

        public TBillboardParticleSystem(GraphicsDevice graphicsDevice, ContentManager contentManager, int maxParticle) :
            base(graphicsDevice, contentManager, maxParticle)
        {
            mVertexDeclaration = new VertexDeclaration(mGraphicsDevice, TBillboardParticleBase.VertexElements);
            mBaseParticles = new TBillboardParticleBase[mMaxParticle * 6];
            mParticles = new TBillboardParticle[mMaxParticle];
            mTexture = mContentManager.Load<Texture2D>("Texture//Particle//Particle");
            mEffect = mContentManager.Load<Effect>("Effect//Billboard").Clone(mGraphicsDevice);
            mEffect.Parameters["Texture"].SetValue(mTexture);
            IsTrailMode = false;
        }

        #endregion

        #region Methods

        public override void Update(float dt)
        {
            // The index advances only when a particle survives. A dead slot is refilled with the
            // last live particle and checked again at the same index. Example with live A, B, C
            // where B dies: C moves into slot 1, the count drops to 2, and C is updated in that
            // same pass.
            for (int i = 0; i < mAvailableStartIndex; )
            {
                if (mParticles[i].Update(dt))
                {
                    i++;
                }
                else
                {
                    mParticles[i] = mParticles[mAvailableStartIndex - 1];
                    // The vacated tail slot has its current lifetime zeroed, and both counters
                    // drop by one.
                    mParticles[--mAvailableStartIndex].mCurrentLifeTime = 0;
                    mCurrentParticle--;
                }
            }
            // Emitters run after the cull, so particles they add this frame land after the
            // survivors and are included in the vertex copy below.
            foreach (TParticleEmitter emitter in mEmitters)
            {
                emitter.Update(dt);
            }
            
            #region Copy Particle
            // Each of the six vertices gets a copy of the particle's base data, then X and Y of
            // mTexCoordAndSize are overwritten with that vertex's corner from sBillboardTexcoords.
            for (int i = 0; i < mAvailableStartIndex; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    int current = i * 6 + j;
                    mBaseParticles[current].Copy(ref mParticles[i].mParticleBase);
                    mBaseParticles[current].mTexCoordAndSize.X = sBillboardTexcoords[j].X;
                    mBaseParticles[current].mTexCoordAndSize.Y = sBillboardTexcoords[j].Y;
                }
            }
            #endregion
            
        }

        public override void Draw(ref Matrix view, ref Matrix projection)
        {
            // With no live particles there is nothing to draw, so the effect is never begun.
            if (mAvailableStartIndex == 0)
                return;

            mGraphicsDevice.VertexDeclaration = mVertexDeclaration;
            mEffect.Parameters["View"].SetValue(view);
            mEffect.Parameters["Projection"].SetValue(projection);
            mEffect.Parameters["LightDirection"].SetValue(TRenderManager.sSunDirection);
            mEffect.Parameters["LightColor"].SetValue(TRenderManager.sSunColor.ToVector3());
            mEffect.Parameters["AmbientColor"].SetValue(TRenderManager.sAmbientColor.ToVector3());

            mEffect.Begin(SaveStateMode.SaveState);
            for (int i = 0; i < mEffect.CurrentTechnique.Passes.Count; i++)
            {
                mEffect.CurrentTechnique.Passes[i].Begin();
                // Two triangles per live particle: 50 live particles draw 100 triangles from the
                // first 300 vertices.
                mGraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, mBaseParticles, 0, mAvailableStartIndex * 2);
                mEffect.CurrentTechnique.Passes[i].End();
            }
            mEffect.End();
        }

        public override void AddParticle(TParticleEmitter emitter, ref Vector3 position, ref Vector4 color, float size, ref Vector3 velocity, ref Vector3 acceleration, float lifeTime)
        {
            // When no slot is available, the new particle is dropped without notice.
            if (!HasAvailableParticle())
                return;
            // The last position starts equal to the position, and the size is written to both Z
            // and W of the texture and size vector.
            mParticles[mAvailableStartIndex].mParticleBase.mPosition = position;
            mParticles[mAvailableStartIndex].mParticleBase.mColor = color;
            mParticles[mAvailableStartIndex].mParticleBase.mLastPosition = position;
            mParticles[mAvailableStartIndex].mParticleBase.mTexCoordAndSize.Z = size;
            mParticles[mAvailableStartIndex].mParticleBase.mTexCoordAndSize.W = size;
            mParticles[mAvailableStartIndex].mVelocity = velocity;
            mParticles[mAvailableStartIndex].mAcceleration = acceleration;
            mParticles[mAvailableStartIndex].mLifeTime = lifeTime;
            mParticles[mAvailableStartIndex].mCurrentLifeTime = lifeTime;
            mParticles[mAvailableStartIndex].mEmitter = emitter;
            mCurrentParticle++;
            mAvailableStartIndex++;
        }

        public override void AddParticle(TParticleEmitter emitter, ref Vector3 position, ref Vector4 color, float size, float angularSpeed, ref Vector3 velocity, ref Vector3 acceleration, float lifeTime)
        {
            // The angular speed is ignored, and the particle goes through the plain overload.
            AddParticle(emitter, ref position, ref color, size, ref velocity, ref acceleration, lifeTime);
        }

        public override void Reset()
        {
            // Fresh arrays discard every particle, while the emitters are left as they are.
            mBaseParticles = new TBillboardParticleBase[mMaxParticle * 6];
            mParticles = new TBillboardParticle[mMaxParticle];
            mCurrentParticle = 0;
            mAvailableStartIndex = 0;
        }

        #endregion

        #region Properties

        public Texture2D BillboardTexture
        {
            get { return mTexture; }
            set 
            { 
                mTexture = value;
                // Each setter pushes the new value to the effect immediately, so no separate bind
                // step is needed.
                mEffect.Parameters["Texture"].SetValue(mTexture);
            }
        }

        public bool IsTrailMode
        {
            get { return mIsTrailMode; }
            set 
            { 
                mIsTrailMode = value;
                mEffect.Parameters["IsTrailMode"].SetValue(mIsTrailMode);
            }
        }

        public float TrailLength
        {
            get { return mTrailLength; }
            set 
            { 
                mTrailLength = value;
                mEffect.Parameters["TrailLength"].SetValue(mTrailLength);
            }
        }

        #endregion
    }
}
