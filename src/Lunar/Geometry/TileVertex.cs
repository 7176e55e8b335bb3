using UnityEngine;

namespace Lunar.Geometry
{
	/// <summary>
	/// One outline point of a TileGeometry shape, in unit tile space: its position on the outline
	/// and its bevelled position, pulled in toward the tile's inside.
	/// </summary>
	public struct TileVertex
	{
		public Vector2 position;
		public Vector2 bevel;
	}
}
