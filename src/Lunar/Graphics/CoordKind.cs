namespace Lunar.Graphics
{
	/// <summary>
	/// Space a sprite's coordinates are given in: world units (16 pixels each, relative to the
	/// camera) or canvas pixels.
	/// </summary>
	public enum CoordKind
	{
		World,
		Screen
	}
}
