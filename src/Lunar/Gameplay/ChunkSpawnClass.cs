namespace Lunar.Gameplay {
	/// <summary>
	/// Where a tile may spawn an object; None, the default, spawns nothing.
	/// </summary>
	public enum ChunkSpawnClass {
		None = 0,
		Inside,
		Outside
	}
}
