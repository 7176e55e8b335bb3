namespace Lunar.Sprites
{
    /// <summary>
    /// Vertical sprite alignment: top, center, bottom or at the pivot.
    /// </summary>
    public enum SpriteAlignVertical
	{
		Top,
		Center,
		Bottom,
		Pivot
	}
}
