/*
 * Holds one billboard's position, previous position, size, color, normal-and-rotation vector and
 * angular motion values, and writes the drawable parts into a billboard vertex record through
 * CopyTo.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Burst.Graphics
{
    public class TBillboard
    {
        public int mIndex;
        public bool mIsActive = true;
        public Vector3 mPosition;      //point1
        public Vector3 mLastPosition;  //point2
        public Vector2 mSize;
        public Vector4 mColor;
        public Vector4 mNormalAndRotation;
        public float mAngularVelocity = 0;
        public float mAngularAcceleration = 0;

        /// <summary>
        /// Starts with the previous position equal to the current one and a zero
        /// normal-and-rotation vector, so both points of the billboard coincide until the position
        /// is moved.
        /// </summary>
        public TBillboard(
            int index,
            Vector3 position,
            Vector4 color,
            Vector2 size)
        {
            mIndex = index;
            mPosition = position;
            mColor = color;
            mSize = size;

            mLastPosition = position;
            mNormalAndRotation = Vector4.Zero;
        }

        public TBillboard(
        int index,
        Vector3 position,
        Vector4 normal,
        Vector4 color,
        Vector2 size)
        {
            mIndex = index;
            mPosition = position;
            mColor = color;
            mSize = size;

            mLastPosition = position;
            mNormalAndRotation = normal;
        }

        /// <summary>
        /// Also sets the previous position to the new position; normal, rotation, index, active
        /// flag and angular values keep what they held.
        /// </summary>
        public void ResetValues(
            Vector3 position,
            Vector4 color,
            Vector2 size)
        {
            mPosition = position;
            mColor = color;
            mSize = size;
            mLastPosition = position;
        }

        public void CopyTo(ref TBillboardParticleBase particle)
        {
            particle.mPosition = mPosition;
            particle.mLastPosition = mLastPosition;
            particle.mColor = mColor;
            // Width and height go into the Z and W components; X and Y of that vector are not
            // written here, so whatever texture coordinates the target held stay as they were.
            particle.mTexCoordAndSize.Z = mSize.X;
            particle.mTexCoordAndSize.W = mSize.Y;
            particle.mNormalAndRotation = mNormalAndRotation;
        }        
    }
}
