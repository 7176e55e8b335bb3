/*
 * Animation modes for a layer: none, scroll, tween, parented or locked.
 */
namespace Lunar.UI
{
	public enum LayerAnimationMode
	{
		None,
		Scroll,
		Tween,
		Parented,
		Locked
	}
}
