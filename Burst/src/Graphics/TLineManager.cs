using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.Graphics
{
    /// <summary>
    /// Draws the lines queued for the frame with the given view and projection.
    /// </summary>
    public class TLineManager
    {
        private GraphicsDevice mDevice;

        public TLineManager(GraphicsDevice device)
        {
            mDevice = device;
        }

        public void Draw(Matrix view, Matrix projection)
        {
            // Nothing queues lines, so there is nothing to draw.
        }
    }
}
