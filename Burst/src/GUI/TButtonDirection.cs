/*
 * Enumerates two direction values, vertical and horizontal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Burst.GUI
{
	public enum TButtonDirection
	{
		/// <summary>
		/// Starting at one leaves the default zero value unnamed.
		/// </summary>
		Vertical = 1,
		Horizontal
	}
}
