using System;
using System.Diagnostics;

namespace Lunar.Utils
{
	/// <summary>
	/// Real time, readable from any thread, and Unix timestamps.
	/// </summary>
	public static class TimeUtils
	{
		private static readonly Stopwatch _watch = Stopwatch.StartNew();

		/// <summary>
		/// Seconds since start.
		/// </summary>
		public static float time => (float)_watch.Elapsed.TotalSeconds;

		public static uint ToUnixTimestamp(DateTime date)
		{
			return (uint)(date.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
		}

		public static DateTime UnixTimeStampToDateTime(uint timestamp)
		{
			return DateTime.UnixEpoch.AddSeconds(timestamp).ToLocalTime();
		}
	}
}
