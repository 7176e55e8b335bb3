using System.Collections.Generic;

namespace Lunar.Utils
{
	/// <summary>
	/// Corner tiles are masks of filled corners: Northeast 1, Southeast 2, Southwest 4, Northwest 8.
	/// </summary>
	public static class WangCornerUtils
	{
		public static int AddConnection(int mask, WangCornerDirection dir)
		{
			return mask | (1 << (int)dir);
		}

		private static bool HasCorner(int mask, WangCornerDirection dir)
		{
			return (mask & (1 << (int)dir)) != 0;
		}

		/// <summary>
		/// True when the neighbour is unplaced (-1) or its corner theirs equals corner mine of id.
		/// </summary>
		private static bool Fits(int id, WangCornerDirection mine, int neighbour, WangCornerDirection theirs)
		{
			return neighbour < 0 || HasCorner(id, mine) == HasCorner(neighbour, theirs);
		}

		/// <summary>
		/// Every tile 0..15 whose corners equal the touching corners of each placed neighbour; top
		/// is the northern neighbour.
		/// </summary>
		public static List<int> GetPossibleMatches(int left, int right, int top, int bottom, int topLeft, int topRight, int bottomLeft, int bottomRight)
		{
			const WangCornerDirection NE = WangCornerDirection.Northeast, SE = WangCornerDirection.Southeast;
			const WangCornerDirection SW = WangCornerDirection.Southwest, NW = WangCornerDirection.Northwest;
			var result = new List<int>();
			for (int id = 0; id < 16; id++)
			{
				if (Fits(id, NW, left, NE) && Fits(id, SW, left, SE)
					&& Fits(id, NE, right, NW) && Fits(id, SE, right, SW)
					&& Fits(id, NW, top, SW) && Fits(id, NE, top, SE)
					&& Fits(id, SW, bottom, NW) && Fits(id, SE, bottom, NE)
					&& Fits(id, NW, topLeft, SE) && Fits(id, NE, topRight, SW)
					&& Fits(id, SW, bottomLeft, NE) && Fits(id, SE, bottomRight, NW))
				{
					result.Add(id);
				}
			}
			return result;
		}
	}
}
