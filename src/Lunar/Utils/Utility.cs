namespace Lunar.Utils
{
	public static class Utility
	{
		/// <summary>
		/// True when |x| is below float epsilon.
		/// </summary>
		public static bool IsZero(float x) => x < float.Epsilon && x > -float.Epsilon;
	}
}
