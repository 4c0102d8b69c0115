// Stand-in for XNA Framework 3.1 (not served by any registry): MathHelper.
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public static float Clamp(float value, float min, float max) => value > max ? max : value < min ? min : value;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Lerp(float a, float b, float amount) => a + (b - a) * amount;
        public static float ToRadians(float degrees) => degrees * (MathF.PI / 180f);
    }
}
