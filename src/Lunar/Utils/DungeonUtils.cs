namespace Lunar.Utils
{
	public static class DungeonUtils
	{
		/// <summary>
		/// A dead end has exactly one exit: one of the edge bits N = 1, E = 2, S = 4, W = 8.
		/// </summary>
		public static bool IsDeadEnd(int tileID) => tileID == 1 || tileID == 2 || tileID == 4 || tileID == 8;
	}
}
