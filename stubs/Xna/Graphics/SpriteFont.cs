// Stand-in for XNA Framework 3.1 (not served by any registry): a placeholder SpriteFont with fixed metrics (10 x 20 pixels per character).
using System;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        internal const int CharWidth = 10, LineHeight = 20;

        internal SpriteFont() { }

        public Vector2 MeasureString(string text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.TrimEnd('\r').Length);
            return new Vector2(longest * CharWidth, lines.Length * LineHeight);
        }

        public Vector2 MeasureString(StringBuilder text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            return MeasureString(text.ToString());
        }
    }
}
