namespace Lunar.Core {
	/// <summary>
	/// The game's state of one local player, read through PlayerInstance.State.
	/// </summary>
	public class PlayerState {
	}

	/// <summary>
	/// How the screen is split between local players: Horizontal stacks the views, Vertical puts them
	/// side by side.
	/// </summary>
	public enum ScreenSplitMode {
		Horizontal,
		Vertical
	}

	/// <summary>
	/// Static keeps the target in the centre; Dynamic chases it once it leaves a box.
	/// </summary>
	public enum CameraMode {
		Static,
		Dynamic
	}
}
