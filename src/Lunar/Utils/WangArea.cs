namespace Lunar.Utils
{
	/// <summary>
	/// A connected region of a Wang map: cells that share one instance reach each other.
	/// </summary>
	public class WangArea
	{
	}
}
