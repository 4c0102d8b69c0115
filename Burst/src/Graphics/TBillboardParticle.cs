/*
 * Defines billboard particle data. TBillboardParticleBase is the per-vertex layout sent to the GPU
 * and has value equality. TBillboardParticle wraps one such vertex with velocity, acceleration, a
 * lifetime and its emitter. Its Update counts the lifetime down, saves the old position,
 * integrates motion and, when the emitter asks for it, fades alpha and grows the size. Update
 * returns false once the particle has expired.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.Graphics
{
    public struct TBillboardParticleBase
    {
        /// <summary>
        /// Byte offsets follow the field order: position at 0, color at 12, texcoord/size at 28 (12
        /// + 16), last position at 44 and normal/rotation at 56, giving 72 bytes per vertex.
        /// Reordering or resizing a field breaks this match.
        /// </summary>
        public static readonly VertexElement[] VertexElements =
            new[]
            {
                new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Color, 0),
                new VertexElement(0, sizeof(float) * 7, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(0, sizeof(float) * 11, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(0, sizeof(float) * 14, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 2),
            };

        public Vector3 mPosition;
        public Vector4 mColor;
        public Vector4 mTexCoordAndSize;

        public Vector3 mLastPosition;
        public Vector4 mNormalAndRotation;

        /// <summary>
        /// The third argument goes into mLastPosition. Texcoord/size starts at (0,0,1,1) and
        /// normal/rotation starts at zero.
        /// </summary>
        public TBillboardParticleBase(Vector3 position, Vector4 color, Vector3 velocity)
        {
            mPosition = position;
            mColor = color;

            mTexCoordAndSize = new Vector4(0f,0f,1f,1f);

            mLastPosition = velocity;
            mNormalAndRotation = Vector4.Zero;
        }

        public static bool operator !=(TBillboardParticleBase left, TBillboardParticleBase right)
        {
            // Equality compares every field; equal hash codes alone do not make particles equal.
            return !(left == right);
        }

        public static bool operator ==(TBillboardParticleBase left, TBillboardParticleBase right)
        {
            return (left.mPosition.Equals(right.mPosition) && left.mColor.Equals(right.mColor) &&
                    left.mTexCoordAndSize.Equals(right.mTexCoordAndSize) &&
                    left.mLastPosition.Equals(right.mLastPosition) && left.mNormalAndRotation.Equals(right.mNormalAndRotation));
        }

        public override bool Equals(object obj)
        {
            // Null or a non-particle object is not equal.
            return (obj is TBillboardParticleBase && this == (TBillboardParticleBase)obj);
        }

        public override int GetHashCode()
        {
            return (mPosition.GetHashCode() | 
                    mColor.GetHashCode()    | 
                    mTexCoordAndSize.GetHashCode()  |
                    mLastPosition.GetHashCode() | 
                    mNormalAndRotation.GetHashCode());
        }

        public override string ToString()
        {
            return (mPosition.ToString());
        }

        /// <summary>
        /// Copies all five fields from a ref argument, overwriting this particle in place.
        /// </summary>
        public void Copy(ref TBillboardParticleBase particle)
        {
            mPosition = particle.mPosition;
            mColor = particle.mColor;
            mTexCoordAndSize = particle.mTexCoordAndSize;
            mLastPosition = particle.mLastPosition;
            mNormalAndRotation = particle.mNormalAndRotation;
        }
    }

    public struct TBillboardParticle
    {
        /// <summary>
        /// May be null; Update then skips fading.
        /// </summary>
        public TParticleEmitter mEmitter;
        public TBillboardParticleBase mParticleBase;

        public Vector3 mVelocity;
        public Vector3 mAcceleration;

        /// <summary>
        /// mLifeTime keeps the starting value while mCurrentLifeTime counts down in Update.
        /// </summary>
        public float mLifeTime;
        public float mCurrentLifeTime;

        TBillboardParticle(TParticleEmitter emitter, 
                     TBillboardParticleBase particleBase, 
                     Vector3 velocity, 
                     Vector3 acceleration, 
            float lifeTime)
        {
            mEmitter = emitter;
            mParticleBase = particleBase;

            // Update adds acceleration to the velocity and then adds it to the position.
            mVelocity = velocity;
            mAcceleration = acceleration;

            mLifeTime = lifeTime;
            mCurrentLifeTime = lifeTime;
        }

        /// <summary>
        /// mLastPosition is saved before moving, so after a true return it holds the previous
        /// step's position.
        /// </summary>
        public bool Update(float dt)
        {
            // The lifetime check comes before any movement, so the expiring step moves nothing.
            // With lifeTime 1 and dt 0.25, the particle moves on three calls and returns false on
            // the fourth.
            mCurrentLifeTime -= dt;
            if (mCurrentLifeTime <= 0f)
            {
                return false;
            }

            // backup last position
            mParticleBase.mLastPosition.X = mParticleBase.mPosition.X;
            mParticleBase.mLastPosition.Y = mParticleBase.mPosition.Y;
            mParticleBase.mLastPosition.Z = mParticleBase.mPosition.Z;

            // update position physics
            mVelocity.X += mAcceleration.X * dt;
            mVelocity.Y += mAcceleration.Y * dt;
            mVelocity.Z += mAcceleration.Z * dt;

            // Position uses the velocity just updated. For example, with acceleration Y of -10,
            // velocity 0 and dt 0.1, velocity becomes -1 and the position drops by 0.1 in the same
            // step.
            mParticleBase.mPosition.X += mVelocity.X * dt;
            mParticleBase.mPosition.Y += mVelocity.Y * dt;
            mParticleBase.mPosition.Z += mVelocity.Z * dt;

            // update fade over time if required
            if (mEmitter != null && mEmitter.IsFadeOut)
            {
                // Alpha and size change linearly and are not clamped here. With FadeOutFactor 2
                // and dt 0.1, W falls by 0.2 per call.
                mParticleBase.mColor.W -= dt * mEmitter.FadeOutFactor;
                mParticleBase.mTexCoordAndSize.Z += dt * mEmitter.FadeOutExpandFactor;
                mParticleBase.mTexCoordAndSize.W += dt * mEmitter.FadeOutExpandFactor;
            }

            return true;
        }
    }
}
