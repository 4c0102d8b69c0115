/*
 * Point sprite particle system that keeps two parallel arrays of mMaxParticle slots, one with full
 * simulation state and one with only vertex records for drawing. Live particles are packed in the
 * slots below mAvailableStartIndex: AddParticle fills the next free slot, and Update advances each
 * one, removes dead ones by moving the last live particle into their slot, runs the emitters, then
 * copies every live vertex into the draw array. Draw sets point sprite, blend and depth states
 * from the base class fields, draws the packed vertices as a point list through the effect, and
 * puts the device states back.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Burst.Graphics
{
    public class TPointParticleSystem : TParticleSystem
    {
        private TPointParticleBase[] mBaseParticles;
        private TPointParticle[] mParticles;


        public TPointParticleSystem(GraphicsDevice graphicsDevice, ContentManager contentManager)
            : base(graphicsDevice, contentManager)
        {
            // Arrays are sized from mMaxParticle, which is 10000 for this constructor; the effect
            // is cloned so the parameters set on it stay on this system's copy.
            mVertexDeclaration = new VertexDeclaration(mGraphicsDevice, TPointParticleBase.VertexElements);

            mBaseParticles = new TPointParticleBase[mMaxParticle];
            mParticles = new TPointParticle[mMaxParticle];


            mTexture = mContentManager.Load<Texture2D>("Texture//Particle//Particle");

                mEffect = mContentManager.Load<Effect>("Effect//ScaledParticle").Clone(mGraphicsDevice);
                mEffect.Parameters["particleTexture"].SetValue(mTexture);
        }

        public TPointParticleSystem(GraphicsDevice graphicsDevice, ContentManager contentManager, int maxParticle)
            : base(graphicsDevice, contentManager, maxParticle)
        {
            mVertexDeclaration = new VertexDeclaration(mGraphicsDevice, TPointParticleBase.VertexElements);

            // mMaxParticle already holds the passed capacity here, since the base constructor set
            // it.
            mBaseParticles = new TPointParticleBase[mMaxParticle];
            mParticles = new TPointParticle[mMaxParticle];


            mTexture = mContentManager.Load<Texture2D>("Texture//Particle//Particle");

            mEffect = mContentManager.Load<Effect>("Effect//ScaledParticle").Clone(mGraphicsDevice);
            mEffect.Parameters["particleTexture"].SetValue(mTexture);
        }

        public override void Update(float dt)
        {
            // The limit is read on every pass, so it shrinks as dead particles are removed.
            for (int i = 0; i < mAvailableStartIndex; )
            {
                if (mParticles[i].Update(dt))
                {
                    i++;
                }
                else
                {
                    // A dead particle is replaced by the last live one and i is not advanced, so
                    // the moved particle is updated in this same pass; e.g. with 5 live and slot 1
                    // dead, slot 4 moves to slot 1, the count drops to 4 and slot 1 is updated
                    // next. Slot order is not kept.
                    mParticles[i] = mParticles[mAvailableStartIndex - 1];
                    // The vacated last slot gets zero remaining lifetime, and mCurrentParticle
                    // drops along with mAvailableStartIndex so the two counts stay equal.
                    mParticles[--mAvailableStartIndex].mCurrentLifeTime = 0;
                    mCurrentParticle--;
                }
            }

            // Emitters run after the removal pass; any particle added while they run sits above
            // the slots already updated, so it first moves on the next Update, yet the copy below
            // still includes it.
            base.Update(dt);

            for (int i = 0; i < mAvailableStartIndex; i++)
            {
                // Only slots below mAvailableStartIndex are copied, so slots above it keep old
                // data, which Draw never reads.
                mBaseParticles[i].Copy(ref mParticles[i].mParticleBase);
            }
        }

        public override void Draw(ref Matrix view, ref Matrix projection)
        {
            // With no live particles nothing is drawn and no device state is touched.
            if (mAvailableStartIndex == 0)
            {
                return;
            }


            // The current device states are saved here so they can be put back after drawing.
            bool isPointSpriteEnabled = mGraphicsDevice.RenderState.PointSpriteEnable;
            bool isAlphaBlendEnabled = mGraphicsDevice.RenderState.AlphaBlendEnable;
            BlendFunction alphaBlendOp = mGraphicsDevice.RenderState.AlphaBlendOperation;
            Blend srcBlend = mGraphicsDevice.RenderState.SourceBlend;
            Blend destBlend = mGraphicsDevice.RenderState.DestinationBlend;
            bool isSeparateAlphaBlend = mGraphicsDevice.RenderState.SeparateAlphaBlendEnabled;
            bool isAlphaTest = mGraphicsDevice.RenderState.AlphaTestEnable;
            CompareFunction alphaFunc = mGraphicsDevice.RenderState.AlphaFunction;
            int referenceAlpha = mGraphicsDevice.RenderState.ReferenceAlpha;
            bool depthBufferWriteEnabled = mGraphicsDevice.RenderState.DepthBufferWriteEnable;
            bool depthBufferEnabled = mGraphicsDevice.RenderState.DepthBufferEnable;


            if (!mGraphicsDevice.RenderState.PointSpriteEnable)
            {
                mGraphicsDevice.RenderState.PointSpriteEnable = true;
            }

            if (!mGraphicsDevice.RenderState.AlphaBlendEnable)
            {
                mGraphicsDevice.RenderState.AlphaBlendEnable = true;
            }

            if (mGraphicsDevice.RenderState.AlphaBlendOperation != mBlendFunction)
            {
                mGraphicsDevice.RenderState.AlphaBlendOperation = mBlendFunction;
            }

            if (mGraphicsDevice.RenderState.SourceBlend != mSourceBlend)
            {
                mGraphicsDevice.RenderState.SourceBlend = mSourceBlend;
            }

            if (mGraphicsDevice.RenderState.DestinationBlend != mDestinationBlend)
            {
                mGraphicsDevice.RenderState.DestinationBlend = mDestinationBlend;
            }

            if (depthBufferEnabled != mIsDepthBufferEnabled)
            {
                mGraphicsDevice.RenderState.DepthBufferEnable = mIsDepthBufferEnabled;
            }

            // Depth writes are turned off while drawing, so particles do not hide one another;
            // depth testing follows mIsDepthBufferEnabled.
            if (depthBufferWriteEnabled)
            {
                mGraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            }

            mGraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Clamp;
            mGraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Clamp;
            mGraphicsDevice.VertexDeclaration = mVertexDeclaration;


            mEffect.Parameters["Projection"].SetValue(projection);
            // ViewportHeight receives the larger of the viewport's width and height, not its
            // height alone.
            mEffect.Parameters["ViewportHeight"].SetValue(Math.Max(mGraphicsDevice.Viewport.Width, mGraphicsDevice.Viewport.Height));
            // No world matrix is applied, so particle positions are used as given.
            mEffect.Parameters["WorldViewProj"].SetValue(view * projection); 

            mEffect.Begin();          

            for (int i = 0; i < mEffect.CurrentTechnique.Passes.Count; i++)
            {
                mEffect.CurrentTechnique.Passes[i].Begin();
                // The primitive count is the number of live particles, since each point is one
                // primitive.
                mGraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, mBaseParticles, 0, mAvailableStartIndex);
                mEffect.CurrentTechnique.Passes[i].End();
            }

            mEffect.End();


            if (mGraphicsDevice.RenderState.PointSpriteEnable != isPointSpriteEnabled)
            {
                mGraphicsDevice.RenderState.PointSpriteEnable = isPointSpriteEnabled;
            }

            if (mGraphicsDevice.RenderState.AlphaBlendEnable != isAlphaBlendEnabled)
            {
                mGraphicsDevice.RenderState.AlphaBlendEnable = isAlphaBlendEnabled;
            }

            if (mGraphicsDevice.RenderState.AlphaBlendOperation != alphaBlendOp)
            {
                mGraphicsDevice.RenderState.AlphaBlendOperation = alphaBlendOp;
            }

            if (mGraphicsDevice.RenderState.SourceBlend != srcBlend)
            {
                mGraphicsDevice.RenderState.SourceBlend = srcBlend;
            }

            if (mGraphicsDevice.RenderState.DestinationBlend != destBlend)
            {
                mGraphicsDevice.RenderState.DestinationBlend = destBlend;
            }

            // Depth enable is restored under the same condition under which it was changed; the
            // other states are compared with the device's current value.
            if (depthBufferEnabled != mIsDepthBufferEnabled)
            {
                mGraphicsDevice.RenderState.DepthBufferEnable = depthBufferEnabled;
            }

            if(mGraphicsDevice.RenderState.DepthBufferWriteEnable != depthBufferWriteEnabled)
            {
                mGraphicsDevice.RenderState.DepthBufferWriteEnable = depthBufferWriteEnabled;
            }
        }



        public override void AddParticle(
            TParticleEmitter emitter,
            ref Vector3 position, 
            ref Vector4 color, 
            float size,            
            ref Vector3 velocity, 
            ref Vector3 acceleration, 
            float lifeTime)
        {          
            // When all slots are in use the particle is dropped without notice; otherwise it takes
            // the slot at mAvailableStartIndex with W, the rotation, set to zero and no spin.
            if (!HasAvailableParticle()) return;
            
            mParticles[mAvailableStartIndex].mParticleBase.mPosition = new Vector4(position, 0);
            mParticles[mAvailableStartIndex].mParticleBase.mColor = color;
            mParticles[mAvailableStartIndex].mParticleBase.mSize = size;
            mParticles[mAvailableStartIndex].mVelocity = velocity;
            mParticles[mAvailableStartIndex].mAcceleration = acceleration;
            mParticles[mAvailableStartIndex].mLifeTime = lifeTime;
            mParticles[mAvailableStartIndex].mCurrentLifeTime = lifeTime;
            mParticles[mAvailableStartIndex].mAngularSpeed = 0;
            mParticles[mAvailableStartIndex].mEmitter = emitter;

            mCurrentParticle++;
            mAvailableStartIndex++;
        }

        /// <summary>
        /// Same as the first overload except that the spin speed is stored, which Update adds to
        /// the rotation only when the emitter has rotation on.
        /// </summary>
        public override void AddParticle(
            TParticleEmitter emitter,
            ref Vector3 position,
            ref Vector4 color,
            float size,
            float angularSpeed,
            ref Vector3 velocity,
            ref Vector3 acceleration,
            float lifeTime)
        {
            if (!HasAvailableParticle()) return;

            mParticles[mAvailableStartIndex].mParticleBase.mPosition = new Vector4(position, 0);
            mParticles[mAvailableStartIndex].mParticleBase.mColor = color;
            mParticles[mAvailableStartIndex].mParticleBase.mSize = size;
            mParticles[mAvailableStartIndex].mVelocity = velocity;
            mParticles[mAvailableStartIndex].mAcceleration = acceleration;
            mParticles[mAvailableStartIndex].mLifeTime = lifeTime;
            mParticles[mAvailableStartIndex].mCurrentLifeTime = lifeTime;
            mParticles[mAvailableStartIndex].mAngularSpeed = angularSpeed;
            mParticles[mAvailableStartIndex].mEmitter = emitter;

            mCurrentParticle++;
            mAvailableStartIndex++;
        }

        /// <summary>
        /// Discards both arrays and allocates new ones at the current mMaxParticle, so all
        /// particles are cleared and the arrays take on any capacity set through MaxParticle.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            mBaseParticles = new TPointParticleBase[mMaxParticle];
            mParticles = new TPointParticle[mMaxParticle];
        }
    }
}
