namespace Lunar.Input
{
	/// <summary>
	/// The buttons a player's input scheme names; None (0) means no button, e.g. a button widget
	/// without a hotkey.
	/// </summary>
	public enum InputButtonKind
	{
		None = 0,
		PrimaryAction,
		SecondaryAction,
		TertiaryAction,
		Cancel,
		LeftTrigger
	}
}
