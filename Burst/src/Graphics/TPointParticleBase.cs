/*
 * Vertex record for one point sprite as the GPU reads it: position with rotation in W, color,
 * point size and a fourth vector sent as a texture coordinate. It carries the matching vertex
 * element table, value equality over all four fields and a field-by-field copy.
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
    public struct TPointParticleBase
    {
        public Vector4 mPosition;
        public Vector4 mColor;
        public float mSize;
        public Vector4 mData;



        /// <summary>
        /// Offsets follow field order and size: two 16-byte Vector4 fields at 0 and 16, the 4-byte
        /// float size at 32, then mData at 36, giving a 52-byte vertex; reordering or retyping a
        /// field means changing these offsets.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[] 
        {new VertexElement(0, 0,  VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Position, 0),
         new VertexElement(0, 16, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Color,    0),
         new VertexElement(0, 32, VertexElementFormat.Single,  VertexElementMethod.Default, VertexElementUsage.PointSize,    0),
         new VertexElement(0, 36, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate,    0)};

        public TPointParticleBase(Vector4 position, Vector4 color, float size)
        {
            mPosition = position;
            mColor = color;
            mSize = size;
            mData = Vector4.Zero;
        }

        /// <summary>
        /// Equality compares every field; equal hash codes alone do not make particles equal.
        /// </summary>
        public static bool operator != (TPointParticleBase left, TPointParticleBase right)
        {
            return !(left == right);
        }

        public static bool operator == (TPointParticleBase left, TPointParticleBase right)
        {
            return (left.mPosition.Equals(right.mPosition) && left.mColor.Equals(right.mColor) && left.mSize.Equals(right.mSize) && left.mData.Equals(right.mData));
        }

        public override bool Equals(object obj)
        {
            // Null or an object of another type is not equal.
            return (obj is TPointParticleBase && this == (TPointParticleBase)obj);
        }

        /// <summary>
        /// Combines the field hashes with bitwise OR, so equal particles give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return (mPosition.GetHashCode() | mColor.GetHashCode() | mData.GetHashCode() | mSize.GetHashCode());
        }

        /// <summary>
        /// Only the position is printed, so particles that differ in color or size print the same.
        /// </summary>
        public override string ToString()
        {
            return mPosition.ToString();
        }

        /// <summary>
        /// Copies all four fields from the given particle into this one; TPointParticleSystem uses
        /// it to fill its draw array.
        /// </summary>
        public void Copy(ref TPointParticleBase particle)
        {
            mPosition = particle.mPosition;
            mColor = particle.mColor;
            mSize = particle.mSize;
            mData = particle.mData;
        }
    }
}
