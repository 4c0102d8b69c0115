// Stand-in for XNA Framework 3.1 (not served by any registry): Color, four bytes RGBA (in 3.1 it lives in Graphics).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        public byte R, G, B, A;

        static byte Unit(float v) => (byte)MathF.Round(Math.Clamp(v, 0f, 1f) * 255f);
        static byte Int(int v) => (byte)Math.Clamp(v, 0, 255);
        Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }

        public Color(int r, int g, int b) : this(Int(r), Int(g), Int(b), 255) { }
        public Color(Vector3 rgb) : this(Unit(rgb.X), Unit(rgb.Y), Unit(rgb.Z), 255) { }
        public Color(Vector4 rgba) : this(Unit(rgba.X), Unit(rgba.Y), Unit(rgba.Z), Unit(rgba.W)) { }
        public Color(Color rgb, float alpha) : this(rgb.R, rgb.G, rgb.B, Unit(alpha)) { }

        public Vector3 ToVector3() => new Vector3(R / 255f, G / 255f, B / 255f);
        public Vector4 ToVector4() => new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);

        public static Color Aqua => new Color(0, 255, 255);
        public static Color Aquamarine => new Color(127, 255, 212);
        public static Color Black => new Color(0, 0, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color BurlyWood => new Color(222, 184, 135);
        public static Color DarkBlue => new Color(0, 0, 139);
        public static Color DarkGray => new Color(169, 169, 169);
        public static Color DarkGreen => new Color(0, 100, 0);
        public static Color Gold => new Color(255, 215, 0);
        public static Color Gray => new Color(128, 128, 128);
        public static Color Green => new Color(0, 128, 0);
        public static Color GreenYellow => new Color(173, 255, 47);
        public static Color Indigo => new Color(75, 0, 130);
        public static Color LawnGreen => new Color(124, 252, 0);
        public static Color Orange => new Color(255, 165, 0);
        public static Color Red => new Color(255, 0, 0);
        public static Color Tomato => new Color(255, 99, 71);
        public static Color Turquoise => new Color(64, 224, 208);
        public static Color Violet => new Color(238, 130, 238);
        public static Color White => new Color(255, 255, 255);
        public static Color Yellow => new Color(255, 255, 0);
    }
}
