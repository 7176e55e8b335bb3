namespace Lunar.Utils
{
	/// <summary>
	/// A room of a layout plan. order is the place in which the plan reaches it (the entrance is 0);
	/// locked is the key that opens it (null when open), contains the key found in it, and previous
	/// the room it is reached from (null for the entrance).
	/// </summary>
	public class LayoutRoom
	{
		public int order;
		public LayoutKey locked;
		public LayoutKey contains;
		public LayoutRoom previous;
	}
}
