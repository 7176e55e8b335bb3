namespace Lunar.Sprites
{
	/// <summary>
	/// Modes for a sprite area: normal, fixed or discard.
	/// </summary>
	public enum SpriteAreaMode
    {
		Normal,
		Fixed,
		Discard
	}
}
