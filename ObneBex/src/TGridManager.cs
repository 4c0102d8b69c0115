/*
 * Declares an internal grid manager class whose constructor does nothing.
 */
namespace ObneBex.Game
{
    using Microsoft.Xna.Framework;

    class TGridManager
    {
        public TGridManager()
        {

        }
    }
}
