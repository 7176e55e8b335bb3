/*
 * Stacks the sprite pieces drawn for one tile and keeps its 3 by 3 collision grid as nine bits of
 * a ushort, convertible to and from a ColliderBox.
 */
using System.Collections.Generic;
using Lunar.Sprites;
using Lunar.Utils;

namespace Lunar.Tilemap
{
	public class TileGroup
	{
		private List <TilePiece> _layers = new List<TilePiece> ();
		public List<TilePiece> Layers { get { return _layers; } }

		private ushort collision;
		public TileMaterial material;
		public ulong location; // compacted XYZ

		public TileGroup()
		{
			Reset();
		}

		public void Reset()
		{
			collision = 0;
			// Clears pieces and collision but leaves material and location as they were.
			_layers = new List<TilePiece> ();
		}

		public void AddPiece(TilePiece l)
		{
			_layers.Add (l);
		}

		public bool IsSolidAt(int x, int y)
		{
			var index = x + y * 3;

			// Out-of-range cells read as not solid.
			if (index < 0 || index > 8)
				return false;

			return BitUtils.GetBit(collision, index);
		}

		public bool IsSolid()
		{
			return collision != 0;
		}

		public void SetColliderBox(ColliderBox collider)
		{
			for (int y = 0; y < 3; ++y)
				for (int x = 0; x < 3; ++x)
					BitUtils.SetBit(ref collision, x + y * 3, collider.IsSolidAt(x, y));
		}

		public ColliderBox CreateColliderBox()
		{
			var result = new ColliderBox(ColliderBox.ColliderShape.Empty);

			for (var y = 0; y < 3; ++y)
				for (var x = 0; x < 3; ++x)
					if (IsSolidAt(x, y))
						result.AddValue(x, y);

			return result;
		}
	}
}
