/*
 * Describes one background piece for TGUILayout.Draw: a skin index, a destination rectangle, a
 * source region, a tint and a tile flag. Every constructor sets all five fields, defaulting to
 * skin 1 and white; only the destination-and-skin constructor marks the image as a tile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.GUI
{
    public class TBackgroundImage
    {
        public Rectangle mSrcRect;
        public Rectangle mDestRect;
        public int mSkinID;
        public bool mIsTile;
        public Color mColor;

        public TBackgroundImage(Rectangle srcRect, Rectangle destRect)
        {
            mSrcRect = srcRect;
            mDestRect = destRect;

            mSkinID = 1;
            mIsTile = false;
            mColor = Color.White;
        }

        public TBackgroundImage(Rectangle srcRect, Rectangle destRect, Color color)
        {
            mSrcRect = srcRect;
            mDestRect = destRect;

            mSkinID = 1;
            mIsTile = false;
            mColor = color;
        }

        public TBackgroundImage(Rectangle srcRect, Rectangle destRect, int skinID)
        {
            mSrcRect = srcRect;
            mDestRect = destRect;

            mSkinID = skinID;
            mIsTile = false;
            mColor = Color.White;
        }

        /// <summary>
        /// A tile leaves mSrcRect empty because drawing reads the skin region from mDestRect
        /// instead.
        /// </summary>
        public TBackgroundImage(Rectangle destRect, int skinID)
        {
            mSrcRect = new Rectangle();
            mDestRect = destRect;

            mSkinID = skinID;
            mIsTile = true;
            mColor = Color.White;
        }
    }
}
