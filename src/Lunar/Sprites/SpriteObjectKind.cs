namespace Lunar.Sprites
{
	/// <summary>
	/// Kinds of sprite-based object: plain sprite, tileset or font.
	/// </summary>
	public enum SpriteObjectKind
    {
		Sprite,
		Tileset,
		Font
	}
}
