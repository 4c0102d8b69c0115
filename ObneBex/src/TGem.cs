/*
 * Models one gem's type and a short timed animation state. Update advances the timer of any
 * non-Normal state, applies that state's effect to PositionOffset or SizeRatio, and returns to
 * Normal when the state's duration in sStateDuration runs out. A finished Diminishing state also
 * clears the gem type to None. The offset and size are read-only from outside; only SetState and
 * the animation steps change them.
 */
namespace ObneBex.Game
{
    using System;
    using Microsoft.Xna.Framework;



    public class TGem
    {
        /// <summary>
        /// Indexed by (int)TGemState, so its order must follow the enum: Normal 0, JustFix 0.3 s,
        /// Glowing 0.5 s, Diminishing 0.5 s, Shake 0.5 s.
        /// </summary>
        public static float[] sStateDuration = new float[] { 0.0f, 0.3f, 0.5f, 0.5f, 0.5f };

        private TGemType mGemType;
        private TGemState mState;


        private float mStateDuration;
        private float mSizeRatio = 1.0f; // Range: [0.0, 1.0]

        private Vector2 mPositionOffset = Vector2.Zero;

        public Vector2 mBlendedPosition;

        public Point mPoint;
        public Point mOffsetFromCenter;

        public TGem()
        {
            mGemType = TGemType.None;
            mBlendedPosition = Vector2.Zero;
            mPoint = Point.Zero;
            mState = TGemState.Normal;
        }


        public TGem(TGemType gemType, Vector2 blendedPosition, Point point)
        {
            mGemType = gemType;
            mBlendedPosition = blendedPosition;
            mPoint = point;
            mState = TGemState.Normal;
        }

        public TGem(TGem gem)
        {
            mGemType = gem.mGemType;
            mBlendedPosition = gem.mBlendedPosition;
            mPoint = gem.mPoint;
            mState = gem.mState;
        }

        public TGemType GemType
        {
            get { return mGemType; }
            set { mGemType = value; }
        }

        public TGemState State
        {
            get { return mState; }
        }

        public float StateDuration
        {
            get { return mStateDuration; }
        }
        public Vector2 PositionOffset
        {
            get { return mPositionOffset; }
        }
        public float SizeRatio
        {
            get { return mSizeRatio; }
        }

        public void Update(float dt)
        {
            if (mState != TGemState.Normal)
            {
                mStateDuration += dt;

                // On the frame the duration is reached, no effect step runs; SetState resets
                // offset and size directly. Glowing has no per-frame effect here and only times
                // out.
                if (mStateDuration >= sStateDuration[(int)mState])
                {
                    if (mState == TGemState.Diminishing)
                    {
                        mGemType = TGemType.None;
                    }

                    SetState(TGemState.Normal);
                }
                else
                {
                    if (mState == TGemState.JustFix)
                    {
                        JustFix();
                    }
                    else if (mState == TGemState.Diminishing)
                    {
                        Diminishing();
                    }
                    else if (mState == TGemState.Shake)
                    {
                        Shake();
                    }
                }
            }
        }
        /// <summary>
        /// Resets the timer, size and offset, so setting a state in the middle of an animation
        /// restarts it from zero.
        /// </summary>
        public void SetState(TGemState gemState)
        {
            mState = gemState;
            mStateDuration = 0.0f;
            mSizeRatio = 1f;
            mPositionOffset = Vector2.Zero;
        }

        private void JustFix()
        {
            // Vertical bob of up to 0.3 gem extents. Over its 0.3 s, the sine argument reaches 6
            // radians, just under one full cycle.
            mPositionOffset.Y = (float)Math.Sin(mStateDuration * 20.0f) * TGrid.sGemExtent * 0.3f;
        }


        private void Diminishing()
        {
            // Shrinks linearly over 0.5 s; for example, at 0.25 s the ratio is 0.5.
            mSizeRatio = 1f - (mStateDuration / sStateDuration[(int)TGemState.Diminishing]);
        }

        private void Shake()
        {
            // Horizontal jitter of up to 0.3 gem extents. Over 0.5 s the sine argument reaches 100
            // radians, about 16 cycles.
            mPositionOffset.X = (float)Math.Sin(mStateDuration * 200.0f) * TGrid.sGemExtent * 0.3f;
        }
    }


    public enum TGemType
    {
        None,
        Red,
        Yellow,
        Blue,
        Green,
        
        GemTypeCount,
    }

    public enum TGemState
    {
        Normal,
        JustFix,
        Glowing,
        Diminishing,

        Shake,
    }
}
