namespace Lunar.Sprites
{
	/// <summary>
	/// Per-channel sprite values: an alpha, a Hue and a signed shade.
	/// </summary>
	public struct SpriteChannelInfo
	{
		public float alpha;
		public Hue hue;
		public sbyte shade;
	}
}
