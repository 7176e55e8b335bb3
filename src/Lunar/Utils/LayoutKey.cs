namespace Lunar.Utils
{
	/// <summary>
	/// A key of a layout plan: it opens the one room locked by it. order counts the keys from 0.
	/// </summary>
	public class LayoutKey
	{
		public int order;
	}
}
