namespace Lunar.Sprites
{
	/// <summary>
	/// Ways to view a sprite: color, shades, normals, channels or alpha.
	/// </summary>
	public enum SpriteViewMode
	{
		Color,
		Shades,
		Normals,
		Channels,
		Alpha
	}
}
