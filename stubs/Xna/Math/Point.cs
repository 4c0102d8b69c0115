// Stand-in for XNA Framework 3.1 (not served by any registry): Point.
namespace Microsoft.Xna.Framework
{
    public struct Point
    {
        public int X, Y;

        public Point(int x, int y) { X = x; Y = y; }

        public static Point Zero => new Point();
    }
}
