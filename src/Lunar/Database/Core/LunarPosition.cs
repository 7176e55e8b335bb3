namespace Lunar.Database.Core
{
	/// <summary>
	/// Where a positional node sits: a cell and the channel (layer) it belongs to.
	/// </summary>
	public struct LunarPosition
	{
		public int X;
		public int Y;
		public int channel;
	}
}
