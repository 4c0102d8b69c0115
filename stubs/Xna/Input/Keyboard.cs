// Stand-in for XNA Framework 3.1 (not served by any registry): Keyboard and KeyboardState, read from InputState.
namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        public static KeyboardState GetState() { return new KeyboardState(InputState.KeyBits0, InputState.KeyBits1); }
    }

    public struct KeyboardState
    {
        readonly ulong bits0, bits1;
        internal KeyboardState(ulong bits0, ulong bits1) { this.bits0 = bits0; this.bits1 = bits1; }

        public bool IsKeyDown(Keys key)
        {
            int k = (int)key;
            return k < 64 ? (bits0 >> k & 1) != 0 : (bits1 >> (k - 64) & 1) != 0;
        }

        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }
}
