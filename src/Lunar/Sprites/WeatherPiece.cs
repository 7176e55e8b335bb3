namespace Lunar.Sprites
{
	/// <summary>
	/// One weather piece: position, angle, their deltas, time, life, reference and id.
	/// </summary>
	public struct WeatherPiece
	{
		public float x, y;
		public float angle;
		public float dx, dy, dr;
		public float time;
		public float life;
		public float reference;
		public int id;
	}
}
