/*
 * Spawns particles into an attached TParticleSystem from a position, with their colour, size, life
 * and speed drawn at random between paired limits. Each Update first fires any queued one-shot
 * points, then runs the countdown started by Enable. Then, while the emitter is enabled, it emits
 * one burst whenever the accumulated time reaches the emit interval. A burst adds at most as many
 * particles as the system reports free, and places and launches them by the current emit mode:
 * from a point, as a sphere, on a ring or disk around the normal, or spreading out in the ring
 * plane. Nothing is emitted until ParticleSystem is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Burst.Graphics
{
    public class TParticleEmitter
    {
        #region Fields
        private TParticleSystem mParticleSystem = null;


        private Vector3 mPosition = Vector3.Zero;
        /// <summary>
        /// Time gathered toward the next burst; Emit removes one interval per burst, so leftover
        /// time carries into later frames.
        /// </summary>
        private float mCurrentInterval = 0f;
        /// <summary>
        /// Only one burst fires per Update however many intervals dt covers: with dt 0.016 the
        /// leftover grows by 0.015 each frame.
        /// </summary>
        private float mEmitInterval = 0.001f;  // seconds
        /// <summary>
        /// Upper bound per burst; fewer are added when the particle system has fewer free
        /// particles.
        /// </summary>
        private int mEmitCount = 10;

        private bool mIsFadeOut = false;
        private float mFadeOutFactor = 0.2f;
        private float mFadeOutExpandFactor = 10f;  // Particle size.

        private Color mStartColor = Color.Orange;
        private Color mEndColor = Color.Blue;

        /// <summary>
        /// Lifetimes are drawn between these two by GetLife.
        /// </summary>
        private float mLife1 = 1f;
        private float mLife2 = 5f;

        /// <summary>
        /// GetVelocity puts the random ratio on Velocity1, so with these defaults the x speed runs
        /// from -5 up to 4.9.
        /// </summary>
        private Vector3 mVelocity1 = Vector3.Left * 5f;
        private Vector3 mVelocity2 = Vector3.Right * 5f;
        private Vector3 mAcceleration = Vector3.Down;

        private float mSize1 = 0.1f;
        private float mSize2 = 1f;

        private bool mIsEnabled = true;
        /// <summary>
        /// Set only by Enable; while true, Update counts mEmitEnableTimer down and turns emission
        /// off once it reaches zero.
        /// </summary>
        private bool mIsEmitTimeCounting = false;
        private float mEmitEnableTimer = 0f;

        /// <summary>
        /// Radius limits act as a speed scale in sphere and ring-spread modes and as an offset
        /// scale in ring and disk modes.
        /// </summary>
        private float mRadius1 = 1f;
        private float mRadius2 = 3f;

        private TEmitMode mEmitMode = TEmitMode.PointMode;
        private Vector3 mNormal = Vector3.Backward;  // Normal vector where particles are firing.
        /// <summary>
        /// When true, each particle also gets an angular speed between AngularSpeed1 and
        /// AngularSpeed2 through the other AddParticle overload.
        /// </summary>
        private bool mHasRotation = false;
        private float mAngularSpeed1 = 0.1f;
        private float mAngularSpeed2 = 1.1f;

        private Random mRandom = new Random();
        private Vector3 mEmitDirection = Vector3.Up;

        /// <summary>
        /// Points queued by AddEmitPoint or through EmitPositions, fired and cleared on the next
        /// Update that has a particle system.
        /// </summary>
        private List<Vector3> mEmitPositions = new List<Vector3>();
        #endregion


        #region Constructors
        public TParticleEmitter(Vector3 position)
        {
            mPosition = position;
        }

        public TParticleEmitter(TParticleEmitter emitter)
        {
            // Copies the emission settings but not the particle system, angular speeds, timer or
            // queued points. The copy therefore emits nothing until ParticleSystem is set, and it
            // uses the default angular speeds.
            mPosition = emitter.mPosition;

            mEmitInterval = emitter.mEmitInterval;
            mEmitCount = emitter.mEmitCount;

            mStartColor = emitter.mStartColor;
            mEndColor = emitter.mEndColor;

            mLife1 = emitter.mLife1;
            mLife2 = emitter.mLife2;

            mVelocity1 = emitter.mVelocity1;
            mVelocity2 = emitter.mVelocity2;
            mAcceleration = emitter.mAcceleration;

            mSize1 = emitter.mSize1;
            mSize2 = emitter.mSize2;
            mRadius1 = emitter.mRadius1;
            mRadius2 = emitter.mRadius2;

            mEmitMode = emitter.mEmitMode;
            mNormal = emitter.mNormal;

            mIsEnabled = emitter.mIsEnabled;

            mHasRotation = emitter.mHasRotation;

            mIsFadeOut = emitter.mIsFadeOut;
            mFadeOutFactor = emitter.mFadeOutFactor;
            mFadeOutExpandFactor = emitter.mFadeOutExpandFactor;
        }

        public TParticleEmitter(Vector3 position, float emitInterval, int emitCount, Color startColor, Color endColor,
            float life1, float life2,
            Vector3 velocity1, Vector3 velocity2, Vector3 acceleration,
            float size1, float size2)
        {
            // Settings not taken here (mode, radius, normal, rotation, fade) keep their field
            // defaults.
            mPosition = position;

            mEmitInterval = emitInterval;
            mEmitCount = emitCount;

            mStartColor = startColor;
            mEndColor = endColor;

            mLife1 = life1;
            mLife2 = life2;

            mVelocity1 = velocity1;
            mVelocity2 = velocity2;
            mAcceleration = acceleration;

            mSize1 = size1;
            mSize2 = size2;
        }
        #endregion


        #region Methods
        /// <summary>
        /// Queued one-shot points are emitted first, even while the emitter is disabled. The queue
        /// is then cleared so each point fires once; without a particle system the points wait.
        /// </summary>
        public void Update(float dt)
        {
            if(mEmitPositions.Count > 0 && mParticleSystem != null)
            {
                foreach(Vector3 emitPosition in mEmitPositions)
                    EmitParticles(emitPosition);

                mEmitPositions.Clear();
            }

            // The countdown runs before emission, so the Update where the timer runs out emits
            // nothing. For example, Enable(0.5) with dt 0.2 leaves 0.3, then 0.1, then -0.1, which
            // disables the emitter on the third call.
            if(mIsEmitTimeCounting)
            {
                mEmitEnableTimer -= dt;

                if(mEmitEnableTimer <= 0f)
                {
                    mIsEnabled = false;
                    mIsEmitTimeCounting = false;
                }
            }

            // Setting IsEnabled directly leaves a running countdown in place, so that countdown
            // can still turn the emitter off later.
            if(mIsEnabled)
                Emit(dt);
        }

        public void Enable(float time)
        {
            // A time of zero or less turns the emitter off at the next Update, before any burst.
            mIsEmitTimeCounting = true;
            mEmitEnableTimer = time;
            mIsEnabled = true;
        }

        public void AddEmitPoint(Vector3 position)
        {
            // Queued points use the emit mode and settings current when they fire, not those at
            // queue time.
            mEmitPositions.Add(position);
        }
        #endregion


        #region Private Methods
        private void Emit(float dt)
        {
            // Time keeps accumulating while no particle system is attached, because the null check
            // returns before the subtraction below.
            mCurrentInterval += dt;
            if(mCurrentInterval < mEmitInterval)
                return;
            else if(mParticleSystem == null)
                return;

            mCurrentInterval -= mEmitInterval;

            EmitParticles(ref mPosition);
        }

        private void EmitParticles(ref Vector3 position)
        {
            // A mode outside these five cases emits nothing.
            switch(mEmitMode)
            {
                case TEmitMode.PointMode:
                    EmitPoint(ref position);
                    break;
                case TEmitMode.SphereMode:
                    EmitSphere(ref position);
                    break;
                case TEmitMode.DiskMode:
                    EmitDisk(ref position);
                    break;
                case TEmitMode.RingMode:
                    EmitRing(ref position);
                    break;
                case TEmitMode.RingSpreadMode:
                    EmitRingSpread(ref position);
                    break;
            }
        }

        /// <summary>
        /// Same dispatch for queued points: a foreach iteration variable cannot be passed by ref,
        /// so it arrives by value and its local copy is passed on.
        /// </summary>
        private void EmitParticles(Vector3 position)
        {
            switch(mEmitMode)
            {
                case TEmitMode.PointMode:
                    EmitPoint(ref position);
                    break;
                case TEmitMode.SphereMode:
                    EmitSphere(ref position);
                    break;
                case TEmitMode.DiskMode:
                    EmitDisk(ref position);
                    break;
                case TEmitMode.RingMode:
                    EmitRing(ref position);
                    break;
                case TEmitMode.RingSpreadMode:
                    EmitRingSpread(ref position);
                    break;
            }
        }

        private void EmitPoint(ref Vector3 position)
        {
            // Clamping to the free count keeps a burst within what the system can hold; every
            // particle starts at the same point with its own random velocity.
            int emitCount = System.Math.Min(mEmitCount, mParticleSystem.GetNumberOfAvailableParticles());
            for(int i = 0; i < emitCount; ++i)
            {
                Vector4 color = GetColor().ToVector4();
                Vector3 velocity = GetVelocity();

                if(!mHasRotation)
                    mParticleSystem.AddParticle(this, ref position, ref color, GetSize(), ref velocity, ref mAcceleration, GetLife());
                else
                    mParticleSystem.AddParticle(this, ref position, ref color, GetSize(), GetAngularSpeed(), ref velocity, ref mAcceleration, GetLife());
            }
        }

        private void EmitSphere(ref Vector3 position)
        {
            int emitCount = System.Math.Min(mEmitCount, mParticleSystem.GetNumberOfAvailableParticles());
            for(int i = 0; i < emitCount; ++i)
            {
                int range = 5;
                // Random.Next excludes its upper bound, so each component is an integer from -5 to
                // 4. The vector is not normalized, so speed is its length times the radius: (3,
                // -5, 0) with radius 2 gives about 11.7, and (0, 0, 0) leaves the particle still.
                Vector3 normal = new Vector3(mRandom.Next(-range, range),
                    mRandom.Next(-range, range), mRandom.Next(-range, range));

                Vector4 color = GetColor().ToVector4();
                Vector3 velocity = normal * GetRadius();

                if(!mHasRotation)
                    mParticleSystem.AddParticle(this, ref position, ref color, GetSize(), ref velocity, ref mAcceleration, GetLife());
                else
                    mParticleSystem.AddParticle(this, ref position, ref color, GetSize(), GetAngularSpeed(), ref velocity, ref mAcceleration, GetLife());
            }
        }

        private void EmitRing(ref Vector3 position)
        {
            int emitCount = System.Math.Min(mEmitCount, mParticleSystem.GetNumberOfAvailableParticles());
            for(int i = 0; i < emitCount; ++i)
            {
                int range = 2;
                Vector4 color = GetColor().ToVector4();
                Vector3 normal = new Vector3(mNormal.X + mRandom.Next(-range, range),
                    mNormal.Y + mRandom.Next(-range, range), mNormal.Z + mRandom.Next(-range, range));

                // After -2..1 jitter per component, the cross product is perpendicular to mNormal.
                // With normal (0, 0, 1) and jitter (1, -2, 0) it is (2, 1, 0), so the particle
                // sits √5 ≈ 2.24 times the radius from the centre; a jittered vector parallel to
                // the normal yields zero and spawns at the centre.
                Vector3.Cross(ref mNormal, ref normal, out normal);
                float radius = GetRadius();

                Vector3 newPosition = position;
                newPosition.X += normal.X * radius;
                newPosition.Y += normal.Y * radius;
                newPosition.Z += normal.Z * radius;

                Vector3 velocity = GetVelocity();
                if(!mHasRotation)
                    mParticleSystem.AddParticle(this, ref newPosition, ref color, GetSize(), ref velocity, ref mAcceleration, GetLife());
                else
                    mParticleSystem.AddParticle(this, ref newPosition, ref color, GetSize(), GetAngularSpeed(), ref velocity, ref mAcceleration, GetLife());
            }
        }

        private void EmitRingSpread(ref Vector3 position)
        {
            int emitCount = System.Math.Min(mEmitCount, mParticleSystem.GetNumberOfAvailableParticles());
            for(int i = 0; i < emitCount; ++i)
            {
                int range = 10;
                Vector4 color = GetColor().ToVector4();
                // Jitter here is -10..9 per component, so directions cover the whole ring plane.
                Vector3 normal = new Vector3(mNormal.X + mRandom.Next(-range, range),
                    mNormal.Y + mRandom.Next(-range, range), mNormal.Z + mRandom.Next(-range, range));

                Vector3 velocity;
                // This one is normalized, so every particle leaves in the ring plane with speed
                // exactly equal to the drawn radius. A jitter parallel to the normal gives no
                // direction, and that particle gets no ring speed.
                Vector3.Cross(ref mNormal, ref normal, out velocity);
                if(velocity != Vector3.Zero)
                    velocity.Normalize();

                float radius = GetRadius();
                velocity.X = velocity.X * radius;
                velocity.Y = velocity.Y * radius;
                velocity.Z = velocity.Z * radius;

                if(!mHasRotation)
                    mParticleSystem.AddParticle(this, ref position, ref color, GetSize(), ref velocity, ref mAcceleration, GetLife());
                else
                    mParticleSystem.AddParticle(this, ref position, ref color, GetSize(), GetAngularSpeed(), ref velocity, ref mAcceleration, GetLife());
            }
        }

        private void EmitDisk(ref Vector3 position)
        {
            int emitCount = System.Math.Min(mEmitCount, mParticleSystem.GetNumberOfAvailableParticles());
            for(int i = 0; i < emitCount; ++i)
            {
                int range = 10;
                Vector4 color = GetColor().ToVector4();
                Vector3 normal = new Vector3(mNormal.X + mRandom.Next(-range, range),
                    mNormal.Y + mRandom.Next(-range, range), mNormal.Z + mRandom.Next(-range, range));

                Vector3 newPosition;
                // Unlike ring spread, this cross product is not normalized, so the distance from
                // the centre is its length times the radius. With -10..9 jitter that length varies
                // widely, scattering spawn points across the plane rather than along a circle.
                Vector3.Cross(ref mNormal, ref normal, out newPosition);

                float radius = GetRadius();
                newPosition.X = newPosition.X * radius;
                newPosition.Y = newPosition.Y * radius;
                newPosition.Z = newPosition.Z * radius;

                newPosition.X += position.X;
                newPosition.Y += position.Y;
                newPosition.Z += position.Z;

                // Velocity comes from the velocity limits, not from the plane around the normal.
                Vector3 velocity = GetVelocity();
                if(!mHasRotation)
                    mParticleSystem.AddParticle(this, ref newPosition, ref color, GetSize(), ref velocity, ref mAcceleration, GetLife());
                else
                    mParticleSystem.AddParticle(this, ref newPosition, ref color, GetSize(), GetAngularSpeed(), ref velocity, ref mAcceleration, GetLife());
            }
        }


        private float GetFloat()
        {
            // Next(1, 101) yields 1..100, so ratios run 0.01..1.00 and are never exactly 0.
            return mRandom.Next(1, 101) * 0.01f;
        }

        /// <summary>
        /// Mixes start and end colours, alpha included, with ratio1 on the start colour. Pure
        /// StartColor can occur, but the end colour never weighs more than 0.99.
        /// </summary>
        private Color GetColor()
        {
            float ratio1 = GetFloat();
            float ratio2 = 1f - ratio1;

            Vector4 color1 = mStartColor.ToVector4();
            Vector4 color2 = mEndColor.ToVector4();
            Vector4 result = Vector4.Zero;

            result.X = (color1.X * ratio1 + color2.X * ratio2);
            result.Y = (color1.Y * ratio1 + color2.Y * ratio2);
            result.Z = (color1.Z * ratio1 + color2.Z * ratio2);
            result.W = (color1.W * ratio1 + color2.W * ratio2);
            return new Color(result);
        }

        /// <summary>
        /// Lifetime for a caller-chosen ratio: 0 gives Life1, 1 gives Life2.
        /// </summary>
        private float GetLife(float ratio)
        {
            return MathHelper.Lerp(mLife1, mLife2, ratio);
        }

        private float GetLife()
        {
            float ratio1 = GetFloat();
            // Lerp weights Life2 by the ratio, so the result runs from Life1 + 0.01·(Life2 −
            // Life1) up to Life2; the defaults give 1.04 to 5.
            return MathHelper.Lerp(mLife1, mLife2, ratio1);
        }

        private Vector3 GetVelocity(float ratio)
        {
            // Same blend as the random overload: ratio 1 gives Velocity1, ratio 0 gives Velocity2.
            return mVelocity1 * ratio + mVelocity2 * (1f - ratio);
        }

        private Vector3 GetVelocity()
        {
            float ratio = GetFloat();
            return mVelocity1 * ratio + mVelocity2 * (1f - ratio);
        }

        private float GetSize()
        {
            float ratio = GetFloat();
            // With the default limits the size runs from 0.109 to 1.
            return MathHelper.Lerp(mSize1, mSize2, ratio);
        }

        private float GetRadius()
        {
            float ratio = GetFloat();
            return MathHelper.Lerp(mRadius1, mRadius2, ratio);
        }

        private float GetAngularSpeed()
        {
            float ratio = GetFloat();
            return MathHelper.Lerp(mAngularSpeed1, mAngularSpeed2, ratio);
        }
        #endregion


        #region Properties
        /// <summary>
        /// Must be set before anything is emitted; each AddParticle call also passes this emitter
        /// to the system.
        /// </summary>
        public TParticleSystem ParticleSystem
        {
            get { return mParticleSystem; }
            set { mParticleSystem = value; }
        }

        public Vector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public TEmitMode EmitMode
        {
            get { return mEmitMode; }
            set { mEmitMode = value; }
        }

        public bool IsFadeOut
        {
            get { return mIsFadeOut; }
            set { mIsFadeOut = value; }
        }

        public float FadeOutFactor
        {
            get { return mFadeOutFactor; }
            set { mFadeOutFactor = value; }
        }

        public float FadeOutExpandFactor
        {
            get { return mFadeOutExpandFactor; }
            set { mFadeOutExpandFactor = value; }
        }

        public float EmitInterval
        {
            get { return mEmitInterval; }
            set { mEmitInterval = value; }
        }

        public int EmitCount
        {
            get { return mEmitCount; }
            set { mEmitCount = value; }
        }

        public Color StartColor
        {
            get { return mStartColor; }
            set { mStartColor = value; }
        }

        public Color EndColor
        {
            get { return mEndColor; }
            set { mEndColor = value; }
        }

        public float Life1
        {
            get { return mLife1; }
            set { mLife1 = value; }
        }

        public float Life2
        {
            get { return mLife2; }
            set { mLife2 = value; }
        }

        public Vector3 Velocity1
        {
            get { return mVelocity1; }
            set { mVelocity1 = value; }
        }

        public Vector3 Velocity2
        {
            get { return mVelocity2; }
            set { mVelocity2 = value; }
        }

        public Vector3 Acceleration
        {
            get { return mAcceleration; }
            set { mAcceleration = value; }
        }

        public float Size1
        {
            get { return mSize1; }
            set { mSize1 = value; }
        }

        public float Size2
        {
            get { return mSize2; }
            set { mSize2 = value; }
        }

        public bool IsEnabled
        {
            get { return mIsEnabled; }
            set { mIsEnabled = value; }
        }

        public float Radius1
        {
            get { return mRadius1; }
            set { mRadius1 = value; }
        }

        public float Radius2
        {
            get { return mRadius2; }
            set { mRadius2 = value; }
        }

        /// <summary>
        /// Ring, ring-spread and disk modes use this as the axis; point and sphere modes ignore it.
        /// </summary>
        public Vector3 Normal
        {
            get { return mNormal; }
            set { mNormal = value; }
        }

        public bool HasRotation
        {
            get { return mHasRotation; }
            set { mHasRotation = value; }
        }

        public float AngularSpeed1
        {
            get { return mAngularSpeed1; }
            set { mAngularSpeed1 = value; }
        }

        public float AngularSpeed2
        {
            get { return mAngularSpeed2; }
            set { mAngularSpeed2 = value; }
        }

        /// <summary>
        /// Returns the live queue, so adding to it has the same effect as AddEmitPoint.
        /// </summary>
        public List<Vector3> EmitPositions
        {
            get { return mEmitPositions; }
        }
        #endregion
    }
}
