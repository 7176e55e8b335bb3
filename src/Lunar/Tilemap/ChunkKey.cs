namespace Lunar.Tilemap
{
	/// <summary>
	/// Chunk position in chunk units plus floor; two keys with the same values are equal, so keys
	/// can index dictionaries and sets.
	/// </summary>
	public struct ChunkKey : System.IEquatable<ChunkKey>
	{
		public readonly int X;
		public readonly int Y;
		public readonly int Floor;

		public ChunkKey(int x, int y, int floor = 0)
		{
			X = x;
			Y = y;
			Floor = floor;
		}

		public bool Equals(ChunkKey other)
		{
			return X == other.X && Y == other.Y && Floor == other.Floor;
		}

		public override bool Equals(object obj)
		{
			return obj is ChunkKey && Equals((ChunkKey)obj);
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine(X, Y, Floor);
		}

		public override string ToString()
		{
			return X + ", " + Y + " (Floor " + Floor + ")";
		}
	}
}
