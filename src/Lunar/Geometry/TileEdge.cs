using UnityEngine;

namespace Lunar.Geometry
{
	/// <summary>
	/// One edge of a TileGeometry outline loop. start, end, control and fan index into the
	/// shape's vertices; control (the bezier control point of a curved edge) and fan (the vertex
	/// the top surface fans to) are -1 for none. Hidden edges lie on the tile border and get no
	/// wall.
	/// </summary>
	public struct TileEdge
	{
		public bool hidden;
		public int start;
		public int end;
		public int control;
		public int fan;
		public Vector2 normal;
	}
}
