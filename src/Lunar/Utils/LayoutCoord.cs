namespace Lunar.Utils
{
	/// <summary>
	/// A cell of a layout plan (one Wang map cell); two coordinates with the same values are equal.
	/// </summary>
	public struct LayoutCoord : System.IEquatable<LayoutCoord>
	{
		public readonly int X;
		public readonly int Y;

		public LayoutCoord(int x, int y)
		{
			X = x;
			Y = y;
		}

		public bool Equals(LayoutCoord other)
		{
			return X == other.X && Y == other.Y;
		}

		public override bool Equals(object obj)
		{
			return obj is LayoutCoord && Equals((LayoutCoord)obj);
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine(X, Y);
		}
	}
}
