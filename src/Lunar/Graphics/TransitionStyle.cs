namespace Lunar.Graphics
{
	/// <summary>
	/// Screen transition patterns; each lower-cased name is a texture in Resources/Textures/Fades.
	/// </summary>
	public enum TransitionStyle
	{
		Fade,
		Wipe,
		Circle
	}
}
