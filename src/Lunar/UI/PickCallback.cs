/*
 * Callback that receives a picked Hue and a byte shade.
 */
using Lunar.Sprites;

namespace Lunar.UI
{
	public delegate void PickCallback(Hue hue, byte shade);
}
