/*
 * Sequence modes for a sprite layer: none, full, sequence or custom.
 */
namespace Lunar.UI
{
	public enum UISpriteLayerSequenceMode
	{
        None,
		Full,
		Sequence,
		Custom
	}
}
