namespace Lunar.Sprites
{
	/// <summary>
	/// Palette hue of a sprite pixel or channel. None (0) keeps a pixel's own hue; Gray..Beige are
	/// contiguous and each is one row of the palette.
	/// </summary>
	public enum Hue
	{
		None = 0,
		Gray,
		Brown,
		Red,
		Pink,
		Lime,
		Green,
		Cyan,
		Blue,
		Purple,
		Beige
	}
}
