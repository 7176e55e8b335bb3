namespace Lunar.Tilemap
{
    /// <summary>
    /// Surface materials a tile can have, with None as the zero default.
    /// </summary>
    public enum TileMaterial
    {
		None,
		Ground,
		Grass,
		Gravel,
		Metal,
		Sand,
		Stones,
		Wood,
		Water,
		Lava,
		Waste,
		Poison,
		Ice,
		Honey
    }
}
