namespace Lunar.Gameplay {
	/// <summary>
	/// What an interaction waits for before its next step.
	/// </summary>
	public enum InteractionWaitMode {
		None,
		Key,
		Prompt,
		Time
	}
}
