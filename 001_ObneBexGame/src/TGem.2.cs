using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Burst.Util;
using Burst.Game;

namespace ObneBex.Game
{
    /// <summary>
    /// None comes first, so it is the default value of an unset field. GemTypeCount is the count
    /// marker.
    /// </summary>
    public enum TGemType
    {
        None,
        Red,
        Yellow,
        Blue,
        Green,
        
        GemTypeCount,
    }

    public enum TGemState
    {
        Normal,
        JustFix,
        Glowing,
        Diminishing,

        Shake,
    }
}
