namespace Lunar.Sprites
{
	/// <summary>
	/// Whether a sprite is laid out horizontally or vertically.
	/// </summary>
	public enum SpriteOrientation
    {
        Horizontal,
        Vertical
    }
}
