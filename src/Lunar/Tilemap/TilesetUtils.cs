/*
 * Picks a tile index for one grid cell from which of its eight neighbours match it, in three
 * styles: elevation edges, roads and Wang corners. Each method asks the caller's sampler about the
 * cell (i, j) against each neighbour, with j + 1 as north and i + 1 as east, and turns the eight
 * flags into an index. The elevation and Wang methods also report four corner heights of 0 or 1
 * and a flipEdge flag through out parameters. The methods keep no state and can be called in any
 * order.
 */
namespace Lunar.Tilemap
{
	using Lunar;
	using Lunar.Utils;

	public static class TilesetUtils {
		/// <summary>
		/// The first if-chain sets the four heights from the first pattern that matches, checked in
		/// order. The second chain picks a cell independently, in a grid 16 tiles wide, and the
		/// result is 16 * row + column. Example: if n and w match but s and e don't, the heights
		/// become 0, 1, 1, 0 with flipEdge set, and row 0, column 0 gives index 0.
		/// </summary>
		public static byte CalculateElevationTile(int i, int j, TileComparator sampler, bool invert,
			out byte heightA, out byte heightB, out byte heightC, out byte heightD, out bool flipEdge) {

			flipEdge = false;
			heightA = 1;
			heightB = 1;
			heightC = 1;
			heightD = 1;

			bool w = sampler(i, j, i - 1, j    ); // W
			bool e = sampler(i, j, i + 1, j    ); // E
			bool n = sampler(i, j, i,     j + 1); // N
			bool s = sampler(i, j, i,     j - 1); // S

			bool nw = sampler(i, j, i - 1, j + 1); // NW
			bool ne = sampler(i, j, i + 1, j + 1); // NE
			bool sw = sampler(i, j, i - 1, j - 1); // SW
			bool se = sampler(i, j, i + 1, j - 1); // SE

			// With no matching neighbour the heights stay at 1 and index 17 is returned.
			if (n || e || w || s || se || sw || nw || ne) {
				// Order matters: a cell where n, w, e and s all match takes the n && w heights
				// here, while the tile choice below gives it row 1, column 1, which is index 17 as
				// well.
				if (n && w) {
					flipEdge = true;
					heightA = 0;
					heightB = 1;
					heightC = 1;
					heightD = 0;
				} else if (n && e) {
					heightA = 1;
					heightB = 0;
					heightC = 0;
					heightD = 1;
				} else if (s && e) {
					heightA = 1;
					heightB = 0;
					heightC = 0;
					heightD = 0;
				} else if (s && w) {
					flipEdge = true;
					heightA = 0;
					heightB = 1;
					heightC = 0;
					heightD = 0;
				} else if (sw && !w && !s) {
					flipEdge = true;
					heightA = 1;
					heightB = 1;
					heightC = 1;
					heightD = 0;
				} else if (se && !e && !s) {
					heightA = 1;
					heightB = 1;
					heightC = 0;
					heightD = 1;
				} else if (w && !n && !s) {
					heightA = 0;
					heightB = 1;
					heightC = 1;
					heightD = 0;
				} else if (e && !n && !s) {
					heightA = 1;
					heightB = 0;
					heightC = 0;
					heightD = 1;
				} else if (s && !w && !e) {
					heightA = 1;
					heightB = 1;
					heightC = 0;
					heightD = 0;
				} else {
					heightA = 1;
					heightB = 1;
					heightC = 1;
					heightD = 1;
				}

				int row, column;

				// Cardinal pairs map to the corner cells of the 3x3 block in columns 0 to 2,
				// single cardinals to its edge middles, and lone diagonals to columns 3 and 4.
				// Example: only se matches, giving row 0, column 3, index 3.
				if (n && w && e && s) {
					column = 1; row = 1;
				} else if (n && w) {
					column = 0; row = 0;
				} else if (n && e) {
					column = 2; row = 0;
				} else if (s && w) {
					column = 0; row = 2;
				} else if (s && e) {
					column = 2; row = 2;
				} else if (w) {
					column = 0; row = 1;
				} else if (e) {
					column = 2; row = 1;
				} else if (n) {
					column = 1; row = 0;
				} else if (s) {
					column = 1; row = 2;
				} else if (se) {
					column = 3; row = 0;
				} else if (ne) {
					column = 3; row = 1;
				} else if (sw) {
					column = 4; row = 0;
				} else if (nw) {
					column = 4; row = 1;
				} else {
					return 17;
				}

				return (byte)((16 * row) + column);
			} else {
				return 17;
			}
		}

		/// <summary>
		/// Packs the cardinal matches into a 4-bit mask (N 1, E 2, S 4, W 8) and the diagonals into
		/// another (NE 1, SE 2, SW 4, NW 8), then switches on the cardinal mask. Some cases refine
		/// the choice by testing only the diagonal bits that matter to them. Example: n and e with
		/// sw gives cardinals 3 and diagonals 4, so tile 3; without sw it is tile 1.
		/// </summary>
		public static byte CalculateRoadTile(int i, int j, TileComparator sampler) {
			bool w = sampler(i, j, i - 1, j    ); // W
			bool e = sampler(i, j, i + 1, j    ); // E
			bool n = sampler(i, j, i,     j + 1); // N
			bool s = sampler(i, j, i,     j - 1); // S

			bool nw = sampler(i, j, i - 1, j + 1); // NW
			bool ne = sampler(i, j, i + 1, j + 1); // NE
			bool sw = sampler(i, j, i - 1, j - 1); // SW
			bool se = sampler(i, j, i + 1, j - 1); // SE

			byte cardinals = 0;
			byte diagonals = 0;
			if (n) { cardinals |= 1; }
			if (e) { cardinals |= 2; }
			if (s) { cardinals |= 4; }
			if (w) { cardinals |= 8; }
			if (ne) { diagonals |= 1; }
			if (se) { diagonals |= 2; }
			if (sw) { diagonals |= 4; }
			if (nw) { diagonals |= 8; }

			byte tileIndex = 39;

			switch (cardinals)
			{
			case 15: 
				tileIndex = 46; 
				break;
			case 14:
				tileIndex = 4;
				break;
			case 13:
				tileIndex = 12;
				break;
			case 11:
				tileIndex = 5;
				break;
			case 10:
				tileIndex = 6;
				break;
			case 7:
				tileIndex = 13;
				break;
			case 5:
				tileIndex = 7;
				break;
			case 12:
				if ((diagonals & 1) != 0) { tileIndex = 10; }
				else { tileIndex = 8; }

				break;
			case 9:
				if ((diagonals & 2) != 0) { tileIndex = 2; }
				else { tileIndex = 0; }

				break;
			case 8:
				// Only the NE and SE bits are tested here, which selects one of four tiles.
				switch (diagonals & 3)
				{
				case 0:
					tileIndex = 20;
					break;
				case 1:
					tileIndex = 17;
					break;
				case 2:
					tileIndex = 25;
					break;
				case 3:
					tileIndex = 31;
					break;
				}

				break;
			case 6:
				if ((diagonals & 8) != 0) tileIndex = 11;
				else tileIndex = 9;

				break;
			case 4:
				// Grouped by the NE bit (1) and NW bit (8) alone; for example diagonals 11 has
				// both, giving 22.
				switch (diagonals)
				{
				case 0:
				case 2:
				case 4:
				case 6:
					tileIndex = 29;
					break;
				case 1:
				case 3:
				case 5:
				case 7:
					tileIndex = 19;
					break;
				case 8:
				case 10:
				case 12:
				case 14:
					tileIndex = 18;
					break;
				case 9:
				case 11:
				case 13:
				case 15:
					tileIndex = 22;
					break;
				}

				break;
			case 3:
				if ((diagonals & 4) != 0) { tileIndex = 3; }
				else { tileIndex = 1; }

				break;
			case 2:
				// Grouped by the SW bit (4) and NW bit (8); for example diagonals 6 has SW but not
				// NW, giving 24.
				switch (diagonals)
				{
				case 0:
				case 1:
				case 2:
				case 3:
					tileIndex = 21;
					break;
				case 4:
				case 5:
				case 6:
				case 7:
					tileIndex = 24;
					break;
				case 8:
				case 9:
				case 10:
				case 11:
					tileIndex = 16;
					break;
				case 12:
				case 13:
				case 14:
				case 15:
					tileIndex = 30;
					break;
				}

				break;
			case 1:
				// Grouped by the SE bit (2) and SW bit (4); for example diagonals 10 has SE only,
				// giving 27.
				switch (diagonals)
				{
				case 0:
				case 1:
				case 8:
				case 9:
					tileIndex = 28;
					break;
				case 2:
				case 3:
				case 10:
				case 11:
					tileIndex = 27;
					break;
				case 4:
				case 5:
				case 12:
				case 13:
					tileIndex = 26;
					break;
				case 6:
				case 7:
				case 14:
				case 15:
					tileIndex = 23;
					break;
				}

				break;
			case 0:
				// With no cardinal match, each of the 16 diagonal combinations has its own tile.
				switch (diagonals)
				{
				case 0:
					tileIndex = 47;
					break;
				case 1:
					tileIndex = 44;
					break;
				case 2:
					tileIndex = 36;
					break;
				case 3:
					tileIndex = 43;
					break;
				case 4:
					tileIndex = 37;
					break;
				case 5:
					tileIndex = 14;
					break;
				case 6:
					tileIndex = 35;
					break;
				case 7:
					tileIndex = 32;
					break;
				case 8:
					tileIndex = 45;
					break;
				case 9:
					tileIndex = 34;
					break;
				case 10:
					tileIndex = 15;
					break;
				case 11:
					tileIndex = 40;
					break;
				case 12:
					tileIndex = 42;
					break;
				case 13:
					tileIndex = 41;
					break;
				case 14:
					tileIndex = 33;
					break;
				case 15:
					tileIndex = 38;
					break;
				}

				break;
			}

			return tileIndex;
		}

		/// <summary>
		/// A corner is set when its diagonal or either cardinal next to it matches, so one cardinal
		/// match raises two corners. Each matching corner is folded into index through
		/// WangCornerUtils.AddConnection and its height set to 1. Example: only n matches, so UL
		/// and UR are 1 and DL, DR stay 0. flipEdge is never set true here.
		/// </summary>
		public static byte CalculateWangCornerTile(int i, int j, TileComparator sampler, bool invert,
			out byte heightUL, out byte heightUR, out byte heightDR, out byte heightDL, out bool flipEdge) {
			
			bool w = sampler(i, j, i - 1, j    ); // W
			bool e = sampler(i, j, i + 1, j    ); // E
			bool n = sampler(i, j, i, j + 1    ); // N
			bool s = sampler(i, j, i, j - 1    ); // S
			bool nw = sampler(i, j, i - 1, j + 1); // NW
			bool ne = sampler(i, j, i + 1, j + 1); // NE
			bool sw = sampler(i, j, i - 1, j - 1); // SW
			bool se = sampler(i, j, i + 1, j - 1); // SE

			int index = 0;
			heightUL = heightUR = heightDR = heightDL = 0;
			flipEdge = false;

			if (nw || n || w) {
				heightUL = 1;
				index = WangCornerUtils.AddConnection(index, WangCornerDirection.Northwest);
			}
			if (ne || n || e) {
				heightUR = 1;
				index = WangCornerUtils.AddConnection(index, WangCornerDirection.Northeast);
			}
			if (sw || s || w) {
				heightDL = 1;
				index = WangCornerUtils.AddConnection(index, WangCornerDirection.Southwest);
			}
			if (se || s || e) {
				heightDR = 1;
				index = WangCornerUtils.AddConnection(index, WangCornerDirection.Southeast);
			}

			// Unless invert is set, the result is complemented: index becomes 15 minus itself and
			// each height flips between 0 and 1. The n-only example then ends with UL and UR at 0
			// and DL and DR at 1.
			if (!invert) {
				index = 15 - index;
				heightUL = (byte)(1 - heightUL);
				heightUR = (byte)(1 - heightUR);
				heightDL = (byte)(1 - heightDL);
				heightDR = (byte)(1 - heightDR);
			}

			return (byte)index;
		}
	}
}
