namespace Lunar.Graphics
{
	/// <summary>
	/// Parts of the day cycle; each lower-cased name is the name of its LUT texture.
	/// </summary>
	public enum PartOfDay
	{
		Sunrise,
		Default,
		Sunset,
		Evening,
		Moonlight,
		Night
	}
}
