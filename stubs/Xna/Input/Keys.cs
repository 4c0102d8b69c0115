// Stand-in for XNA Framework 3.1 (not served by any registry): key and button names.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        Back, Tab, Enter, Escape, Space, PageUp, PageDown, End, Home, Left, Up, Right, Down, Insert, Delete,
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        NumPad0, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
    }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1 << 0, DPadDown = 1 << 1, DPadLeft = 1 << 2, DPadRight = 1 << 3,
        Start = 1 << 4, Back = 1 << 5, LeftStick = 1 << 6, RightStick = 1 << 7,
        LeftShoulder = 1 << 8, RightShoulder = 1 << 9, A = 1 << 10, B = 1 << 11, X = 1 << 12, Y = 1 << 13,
        LeftTrigger = 1 << 14, RightTrigger = 1 << 15,
        LeftThumbstickUp = 1 << 16, LeftThumbstickDown = 1 << 17, LeftThumbstickLeft = 1 << 18, LeftThumbstickRight = 1 << 19
    }

    public enum ButtonState { Released, Pressed }
}
