namespace Lunar.Gameplay {
	/// <summary>
	/// The way an entity faces; North is +Y.
	/// </summary>
	public enum EntityDirection {
		North,
		East,
		South,
		West
	}
}
