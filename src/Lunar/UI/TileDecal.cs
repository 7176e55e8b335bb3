/*
 * Plain data for a timed tile sprite drawn at a position, with frame lookup through its sprite
 * layer.
 */
using UnityEngine;
using Lunar.Sprites;

namespace Lunar.UI
{
	public class TileDecal
	{

		public float time;
		public float duration;

		public float x;
		public float y;
		public float orderOfs;

		public SpriteLayer layer;
		public int tileID;
		public SpriteOrientation orientation;
		public bool flipHorizontal;
		public bool flipVertical;
		public float pivotX;
		public float pivotY;
		public float rotation;

		public SpriteColorScheme palette;

		public bool active;

		public int minFrame;
		public int maxFrame;

		public TileDecal()
		{
		}

		public SpriteFrame GetFrame(int frameID)
		{
			// The tile is expected to exist; the frame is then looked up on it.
			var tile = layer.FindTile(tileID);
			return tile.FindFrame(frameID);
		}
	}
}
