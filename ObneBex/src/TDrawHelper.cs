/*
 * Draws white text centred horizontally on a point, with its top edge at the point's Y, and
 * returns the measured size for placing items beside it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObneBex.Game
{
    public static class TDrawHelper
    {
        public static Vector2 DrawStringCenter(SpriteBatch spriteBatch, SpriteFont font, string s, Vector2 center)
        {
            Vector2 size = font.MeasureString(s);
            spriteBatch.DrawString(font, s, new Vector2(center.X - size.X / 2, center.Y), Color.White);
            return size;
        }
    }
}
