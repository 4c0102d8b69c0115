// Stand-in for XNA Framework 3.1 (not served by any registry): GamePad and GamePadState, read from InputState.
namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            int i = (int)playerIndex;
            return new GamePadState(InputState.PadConnected[i], InputState.PadButtons[i]);
        }
    }

    public struct GamePadState
    {
        readonly Buttons buttons;
        internal GamePadState(bool connected, Buttons buttons) { IsConnected = connected; this.buttons = connected ? buttons : 0; }

        public bool IsConnected { get; }
        public bool IsButtonDown(Buttons button) { return (buttons & button) == button; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
        public GamePadDPad DPad { get { return new GamePadDPad(buttons); } }

        public GamePadThumbSticks ThumbSticks
        {
            get
            {
                float x = (IsButtonDown(Buttons.LeftThumbstickRight) ? 1f : 0f) - (IsButtonDown(Buttons.LeftThumbstickLeft) ? 1f : 0f);
                float y = (IsButtonDown(Buttons.LeftThumbstickUp) ? 1f : 0f) - (IsButtonDown(Buttons.LeftThumbstickDown) ? 1f : 0f);
                return new GamePadThumbSticks(new Vector2(x, y));
            }
        }
    }

    public struct GamePadDPad
    {
        readonly Buttons buttons;
        internal GamePadDPad(Buttons buttons) { this.buttons = buttons; }
        public ButtonState Down { get { return Get(Buttons.DPadDown); } }
        public ButtonState Left { get { return Get(Buttons.DPadLeft); } }
        public ButtonState Right { get { return Get(Buttons.DPadRight); } }
        ButtonState Get(Buttons b) { return (buttons & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }
    }

    public struct GamePadThumbSticks
    {
        internal GamePadThumbSticks(Vector2 left) { Left = left; }
        public Vector2 Left { get; }
    }
}
