namespace Lunar.Utils
{
	/// <summary>
	/// Time source of eases and animations: the game time, UnityEngine.Time.time.
	/// </summary>
	public class Clock
	{
		public float time => UnityEngine.Time.time;
	}
}
