// Stand-in for XNA Framework 3.1 (not served by any registry): what is held on the keyboard and pads
// (set by stdin lines in Game.Run, or by tests through Hold).
using System;

namespace Microsoft.Xna.Framework.Input
{
    public static class InputState
    {
        internal static ulong KeyBits0, KeyBits1;
        internal static readonly Buttons[] PadButtons = new Buttons[4];
        internal static readonly bool[] PadConnected = new bool[4];

        // Names: a Keys name ("Enter", "Z"), "PadN.Button" ("Pad2.A", "Pad1.DPadDown") or a bare "PadN".
        public static void Hold(params string[] names)
        {
            ulong k0 = 0, k1 = 0;
            Buttons[] pads = new Buttons[4];
            bool[] named = new bool[4];
            foreach (string name in names ?? new string[0])
            {
                if (name.StartsWith("Pad", StringComparison.OrdinalIgnoreCase) && name.Length >= 4
                    && name[3] >= '1' && name[3] <= '4' && (name.Length == 4 || name[4] == '.'))
                {
                    int pad = name[3] - '1';
                    named[pad] = true;
                    if (name.Length == 4) continue;
                    string button = name.Substring(5);
                    if (!IsName(button) || !Enum.TryParse(button, true, out Buttons b))
                        throw new ArgumentException("Unknown pad button: " + name);
                    pads[pad] |= b;
                }
                else if (IsName(name) && Enum.TryParse(name, true, out Keys key))
                {
                    if ((int)key < 64) k0 |= 1UL << (int)key; else k1 |= 1UL << ((int)key - 64);
                }
                else throw new ArgumentException("Unknown key or pad name: " + name);
            }
            KeyBits0 = k0; KeyBits1 = k1;
            for (int i = 0; i < 4; i++)
            {
                PadButtons[i] = pads[i];
                PadConnected[i] |= named[i];
            }
        }

        public static void Reset()
        {
            KeyBits0 = KeyBits1 = 0;
            Array.Clear(PadButtons);
            Array.Clear(PadConnected);
        }

        // Enum.TryParse also takes numbers and comma lists; only single plain names count here.
        static bool IsName(string s)
        {
            if (s.Length == 0 || !char.IsLetter(s[0])) return false;
            foreach (char c in s) if (!char.IsLetterOrDigit(c)) return false;
            return true;
        }
    }
}
