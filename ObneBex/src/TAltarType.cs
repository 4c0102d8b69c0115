/*
 * Enumerates altar kinds, followed by End and TypeCount markers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Burst.Game;

namespace ObneBex.Game
{
    public enum TAltarType
    {
        Combo,
        Score,
        Gem,

        End,
        TypeCount,
    }
}
