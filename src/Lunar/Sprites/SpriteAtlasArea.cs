namespace Lunar.Sprites
{
	/// <summary>
	/// Where one SpriteData sits in the bank's atlas texture: its first pixel and its UVs.
	/// </summary>
	public class SpriteAtlasArea
	{
		private SpriteData _data;

		public SpriteAreaMode mode = SpriteAreaMode.Normal;
		public float lastTime;
		public int x;
		public int y;
		public float U1, V1, U2, V2;

		public SpriteAtlasArea(SpriteData data)
		{
			_data = data;
		}

		/// <summary>
		/// Stores the position and computes the UVs from the atlas size. V1 is the top edge and V2
		/// the bottom, since data row 0 is the upper row in the atlas.
		/// </summary>
		public void SetRegion(int x, int y)
		{
			this.x = x;
			this.y = y;

			float w = _data.Bank.AtlasWidth;
			float h = _data.Bank.AtlasHeight;

			U1 = x / w;
			U2 = (x + _data.Width) / w;
			V1 = (y + _data.Height) / h;
			V2 = y / h;
		}
	}
}
