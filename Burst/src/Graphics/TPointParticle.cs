/*
 * Simulation state for one point particle: its vertex data plus velocity, acceleration, remaining
 * lifetime, spin speed and the emitter whose fade and rotation settings it follows. Update
 * advances it by one time step and reports whether it is still alive.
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
    public struct TPointParticle
    {
        public TParticleEmitter mEmitter;

        public TPointParticleBase mParticleBase;
        public Vector3 mVelocity;
        public Vector3 mAcceleration;
        public float mLifeTime;
        public float mCurrentLifeTime;

        public float mAngularSpeed;


        private TPointParticle(TParticleEmitter emitter, TPointParticleBase particleBase, Vector3 velocity, Vector3 acceleration, float lifeTime)
        {
            mEmitter = emitter;
            mParticleBase = particleBase;
            mVelocity = velocity;
            mAcceleration = acceleration;
            mLifeTime = lifeTime;
            mCurrentLifeTime = lifeTime;
            mAngularSpeed = 0;
        }


        /// <summary>
        /// Lifetime is reduced first, so a particle whose time runs out returns false without being
        /// moved, and the caller drops it.
        /// </summary>
        public bool Update(float dt)
        {
            mCurrentLifeTime -= dt;

            if (mCurrentLifeTime <= 0)
            {
                return false;
            }
            else
            {
                // Velocity is updated before position, so the new velocity is used for this step's
                // movement.
                mVelocity.X += mAcceleration.X * dt;
                mVelocity.Y += mAcceleration.Y * dt;
                mVelocity.Z += mAcceleration.Z * dt;

                mParticleBase.mPosition.X += mVelocity.X * dt;
                mParticleBase.mPosition.Y += mVelocity.Y * dt;
                mParticleBase.mPosition.Z += mVelocity.Z * dt;

                if (mEmitter != null && mEmitter.IsFadeOut)
                {
                    // Alpha falls by FadeOutFactor per second but is also capped by the remaining
                    // seconds; e.g. alpha 1, 0.5 s left, dt 0.1 and factor 2 give min(0.4, 0.8) =
                    // 0.4.
                    mParticleBase.mColor.W = Math.Min(mCurrentLifeTime, mParticleBase.mColor.W - dt * mEmitter.FadeOutFactor);
                    mParticleBase.mSize += dt *mEmitter.FadeOutExpandFactor; 
                }

                if (mEmitter != null && mEmitter.HasRotation)
                {
                    // The W component of the position holds the rotation angle, which grows by
                    // mAngularSpeed per second.
                    mParticleBase.mPosition.W += mAngularSpeed * dt;
                }

                return true;
            }
        }
    }
}
