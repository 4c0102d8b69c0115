// Stand-in for XNA Framework 3.1 (not served by any registry): SpriteBatch, which draws nothing and records each sprite and string on its device.
using System;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteDraw
    {
        internal SpriteDraw(string texture, Rectangle? source, Rectangle destination, string text, Color color)
        {
            Texture = texture; Source = source; Destination = destination; Text = text; Color = color;
        }

        public string Texture { get; }
        public Rectangle? Source { get; }
        public Rectangle Destination { get; }
        public string Text { get; }
        public Color Color { get; }
    }

    public class SpriteBatch : IDisposable
    {
        private readonly GraphicsDevice device;
        private bool begun, disposed;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice ?? throw new ArgumentNullException(nameof(graphicsDevice));
        }

        public void Begin() { Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None); }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (disposed) throw new ObjectDisposedException(nameof(SpriteBatch));
            if (begun) throw new InvalidOperationException("Begin cannot be called again until End has been called.");
            begun = true;
        }

        public void Dispose() { disposed = true; }

        public void End()
        {
            if (!begun) throw new InvalidOperationException("Begin must be called before End.");
            begun = false;
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { Draw(texture, destinationRectangle, null, color); }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            Record(texture, sourceRectangle, destinationRectangle, null, color);
        }

        public void Draw(Texture2D texture, Vector2 position, Color color) { Draw(texture, position, null, color); }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            Draw(texture, position, sourceRectangle, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            int w = sourceRectangle?.Width ?? texture.Width, h = sourceRectangle?.Height ?? texture.Height;
            Rectangle dest = new Rectangle((int)(position.X - origin.X * scale), (int)(position.Y - origin.Y * scale), (int)(w * scale), (int)(h * scale));
            Record(texture, sourceRectangle, dest, null, color);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            RecordText(spriteFont, text, position, color);
        }

        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            RecordText(spriteFont, text.ToString(), position, color);
        }

        private void RecordText(SpriteFont font, string text, Vector2 position, Color color)
        {
            if (font == null) throw new ArgumentNullException(nameof(font));
            Vector2 size = font.MeasureString(text);
            Record(null, null, new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y), text, color);
        }

        private void Record(Texture2D texture, Rectangle? source, Rectangle destination, string text, Color color)
        {
            if (!begun) throw new InvalidOperationException("Begin must be called before Draw or DrawString.");
            if (text == null && texture == null) throw new ArgumentNullException(nameof(texture));
            device.Draws.Add(new SpriteDraw(texture?.Name, source, destination, text, color));
        }
    }
}
