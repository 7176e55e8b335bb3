/*
 * Builds and caches fixed outline data for numbered tile shapes. Each TileGeometry holds a vertex
 * list, an edge list that names those vertices by index, and a 64-entry height table, all written
 * from literal values chosen by a tile ID and a Mode. GetEdgeTile and GetCornerTile are the entry
 * points: each looks the ID up in its own static dictionary and runs the constructor only on a
 * miss, so later calls reuse one instance per ID and mode. The constructor stores the ID first and
 * then calls InitEdgeGeometry or InitCornerGeometry, whose switch on ID fills every array. IDs 0
 * to 15 have tables in both modes; any other ID leaves the vertex and edge arrays null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lunar.Geometry
{
	/// <summary>
	/// Instances are filled once in the constructor, and no member of the class writes to the
	/// arrays afterwards. The getters hand out the same array references, so a caller holding one
	/// sees the data the cache keeps.
	/// </summary>
	public class TileGeometry
	{
		/// <summary>
		/// Selects which of the two literal tables the constructor reads. Both modes use IDs 0 to
		/// 15 but often hold different shapes under the same number: edge ID 1 has six vertices,
		/// while corner ID 1 has four.
		/// </summary>
		public enum Mode
		{
			Edge,
			Corner
		};

		/// <summary>
		/// Tile number used as the switch key in both Init methods. It has to be set before either
		/// of them runs, because they read it through the ID property.
		/// </summary>
		private int _id;
		/// <summary>
		/// Outline points, allocated per case with 4, 5 or 6 entries and left null when the ID has
		/// no case. Edges refer into this array by index, so reordering its entries means
		/// renumbering every start, end and control in that case.
		/// </summary>
		private TileVertex[] _vertices;
		/// <summary>
		/// Outline segments, allocated per case with 3 to 6 entries, each naming its end points by
		/// vertex index. Stays null for an ID that has no case.
		/// </summary>
		private TileEdge[] _edges;
		/// <summary>
		/// Allocated once per instance at 64 entries and never resized. Each case writes all 64
		/// indices, so for IDs 0 to 15 none of the zero defaults survive; an ID with no case keeps
		/// all 64 at 0. The only values written in this file are 0, 0.5 and 1.
		/// </summary>
		private float[] _heightMap = new float[64];

		/// <summary>
		/// Stores the ID and then builds geometry for the chosen mode. An ID with no case, or a
		/// Mode value other than Edge and Corner, raises no exception and leaves the vertex and
		/// edge arrays null. Calling this constructor directly yields a fresh instance that the
		/// static caches never see.
		/// </summary>
		public TileGeometry(int ID, Mode mode)
		{
			// Must come before the switch below. Both Init methods branch on the ID property,
			// which reads this field, so assigning it later would make every tile build the ID 0
			// shape from the default value 0.
			_id = ID;

			// Has no default branch. A Mode cast from an integer outside the two named values
			// therefore builds nothing.
			switch(mode)
			{
				case Mode.Edge:
					// In this file GetEdgeTile is the only caller that passes Mode.Edge, so cached
					// edge tiles all come through this branch.
					InitEdgeGeometry();
					break;

				case Mode.Corner:
					// Reached through GetCornerTile. It fills the same three arrays from the
					// corner table, which has its own meaning for each ID number.
					InitCornerGeometry();
					break;
			}
		}
		/// <summary>
		/// Read-only after construction: there is no setter, and nothing in the class changes _id
		/// once the constructor has stored it.
		/// </summary>
		public	int						ID 				{ get { return _id; } }	
		/// <summary>
		/// Returns the stored array itself. Changing an element through it alters the cached tile
		/// that later GetEdgeTile or GetCornerTile calls for the same ID return.
		/// </summary>
		public	TileVertex[]			Vertices		{ get { return _vertices; } }
		/// <summary>
		/// Shares the live array in the same way as Vertices. Each edge's start, end and control
		/// are indices into Vertices of this same tile, or -1 for control when there is none.
		/// </summary>
		public	TileEdge[]				Edges			{ get { return _edges; } }
		/// <summary>
		/// Keeps its lower-case name as declared. It returns the live 64-entry array, so writes
		/// through it persist in the cached instance.
		/// </summary>
		public	float[]					heightMap		{ get { return _heightMap; } }


		//--------------------------------------------------------------------------------------------------------------------------------
		//	initialize tile geometry

		private void InitEdgeGeometry()
		{
			// Each case replaces both arrays with new ones and overwrites all 64 height entries.
			// An ID outside 0 to 15 finds no case and no default, so nothing is written. Most
			// coordinates come from a short set of values: 0, 0.2187, 0.4, 0.5, 0.5937, 0.7812 and
			// 1. In every four-edge case, edges 0 to 3 carry normals (-1,0), (0,1), (1,0), (0,-1)
			// in that order.
			switch(ID)
			{
			// A square of four visible sides around a centre point. Vertex 0 at (0.5, 0.5) is not
			// the start, end or control of any edge, while vertices 1 to 4 sit at 0.2187 and
			// 0.7812 on each axis. Corner ID 0 holds the same values as a separate copy, so an
			// edit here does not carry over.
			case 0:
				// The bevel values here map 0.2187 to 0.4 and 0.7812 to 0.5937 and keep the
				// centre's 0.5. For example, vertex 2 at (0.7812, 0.2187) gets bevel (0.5937,
				// 0.4).
				_vertices = new TileVertex[5];
				// These writes go straight to elements of a freshly created array, with no
				// constructor call per element. They take effect only if TileVertex is a value
				// type with writable position and bevel fields; if it were a class, every element
				// would start null and the first write would throw.
				_vertices[0].position.x = 0.5f;
				_vertices[0].position.y = 0.5f;
				_vertices[0].bevel.x = 0.5f;
				_vertices[0].bevel.y = 0.5f;
				_vertices[1].position.x = 0.2187f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 0.4f;
				_vertices[1].bevel.y = 0.4f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 0.2187f;
				_vertices[2].bevel.x = 0.5937f;
				_vertices[2].bevel.y = 0.4f;
				_vertices[3].position.x = 0.7812f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0.5937f;
				_vertices[3].bevel.y = 0.5937f;
				_vertices[4].position.x = 0.2187f;
				_vertices[4].position.y = 0.7812f;
				_vertices[4].bevel.x = 0.4f;
				_vertices[4].bevel.y = 0.5937f;

				// Following each edge's end into the next edge's start gives the loop 1→4→3→2→1.
				// On the x sides the normal points away from the middle (the side at x = 0.2187
				// gets -1). On the y sides it points toward the middle (the side at y = 0.2187
				// gets +1).
				_edges = new TileEdge[4];
				// Every edge sets the same six fields: a hidden flag, start and end vertex
				// indices, a control vertex index or -1, a fan value of -1 or a small non-negative
				// number, and a normal. None of these are read anywhere in this class.
				_edges[0].hidden		= false;
				_edges[0].start			= 1;
				_edges[0].end			= 4;
				_edges[0].control		= -1;
				_edges[0].fan			= 0;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 2;
				_edges[1].end			= 1;
				_edges[1].control		= -1;
				_edges[1].fan			= 0;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 3;
				_edges[2].end			= 2;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 4;
				_edges[3].end			= 3;
				_edges[3].control		= -1;
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// Of the 64 entries, 4 are 1, 12 are 0.5 and 48 are 0. Indices 27, 28, 35 and 36
				// hold 1, and the 0.5 entries are 18–21, 26, 29, 34, 37 and 42–45.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.0f;
				_heightMap[23]			= 0.0f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0.0f;
				_heightMap[31]			= 0.0f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0.0f;
				_heightMap[39]			= 0.0f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.0f;
				_heightMap[47]			= 0.0f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.0f;
				_heightMap[51]			= 0.0f;
				_heightMap[52]			= 0.0f;
				_heightMap[53]			= 0.0f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;

				break;
			// Six vertices and four edges. Vertex 0 at (0.5, 1.0) is never a start, end or
			// control, and the side at y = 1.0 is the only hidden one. The side at y = 0.4 bends
			// through a control point instead of running straight.
			case 1:
				// Vertex 2 at (0.5, 0.0312) lies well off the y = 0.4 line of vertices 1 and 3,
				// and its bevel (0.5, 0.2187) keeps an offset in the same direction. Vertices 4
				// and 5 at y = 1.0 keep a bevel y of 1.0.
				_vertices = new TileVertex[6];
				_vertices[0].position.x = 0.5f;
				_vertices[0].position.y = 1.0f;
				_vertices[0].bevel.x = 0.5f;
				_vertices[0].bevel.y = 1.0f;
				_vertices[1].position.x = 0.2187f;
				_vertices[1].position.y = 0.4f;
				_vertices[1].bevel.x = 0.4f;
				_vertices[1].bevel.y = 0.5937f;
				_vertices[2].position.x = 0.5f;
				_vertices[2].position.y = 0.0312f;
				_vertices[2].bevel.x = 0.5f;
				_vertices[2].bevel.y = 0.2187f;
				_vertices[3].position.x = 0.7812f;
				_vertices[3].position.y = 0.4f;
				_vertices[3].bevel.x = 0.5937f;
				_vertices[3].bevel.y = 0.5937f;
				_vertices[4].position.x = 0.7812f;
				_vertices[4].position.y = 1.0f;
				_vertices[4].bevel.x = 0.5937f;
				_vertices[4].bevel.y = 1.0f;
				_vertices[5].position.x = 0.2187f;
				_vertices[5].position.y = 1.0f;
				_vertices[5].bevel.x = 0.4f;
				_vertices[5].bevel.y = 1.0f;

				// The loop reads 1→5→4→3→1. Edge 0 runs down the left side at x = 0.2187 from y =
				// 0.4 to y = 1.0, and edge 2 runs along the matching right side at x = 0.7812.
				_edges = new TileEdge[4];				
				_edges[0].hidden		= false;
				_edges[0].start			= 1;
				_edges[0].end			= 5;
				_edges[0].control		= -1;
				_edges[0].fan			= 0;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 3;
				_edges[1].end			= 1;
				// Control 2 makes this the curved side: it runs from vertex 3 at (0.7812, 0.4) to
				// vertex 1 at (0.2187, 0.4), with vertex 2 as its third point. The other three
				// edges use -1 for control.
				_edges[1].control		= 2;
				_edges[1].fan			= 0;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 4;
				_edges[2].end			= 3;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				// In this case the hidden edge takes fan -1 and the visible ones take 0. That
				// pairing does not hold in every case (see edge ID 7).
				_edges[3].hidden		= true;
				_edges[3].start			= 5;
				_edges[3].end			= 4;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// Entries 0–42 match edge ID 0 exactly. The run 0.5, 1, 1, 0.5 that starts at 42
				// repeats at 50 and 58, giving 10 entries of 1, 14 of 0.5 and 40 of 0.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.0f;
				_heightMap[23]			= 0.0f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0.0f;
				_heightMap[31]			= 0.0f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0.0f;
				_heightMap[39]			= 0.0f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.0f;
				_heightMap[47]			= 0.0f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.5f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 0.5f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.5f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 0.5f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;

				break;
			// Six vertices and four edges. Vertex 0 at (1.0, 0.5) is never a start, end or
			// control, the side at x = 1.0 is hidden, and the curved side is the one at x = 0.4,
			// bent through vertex 1.
			case 2:
				// Vertex 1 at (0.0312, 0.5) sits to the left of the x = 0.4 line formed by
				// vertices 2 and 5. The bevels move those two vertices to x = 0.5937 and vertex 1
				// to x = 0.2187.
				_vertices = new TileVertex[6];
				_vertices[0].position.x = 1.0f;
				_vertices[0].position.y = 0.5f;
				_vertices[0].bevel.x = 1.0f;
				_vertices[0].bevel.y = 0.5f;
				_vertices[1].position.x = 0.0312f;
				_vertices[1].position.y = 0.5f;
				_vertices[1].bevel.x = 0.2187f;
				_vertices[1].bevel.y = 0.5f;
				_vertices[2].position.x = 0.4f;
				_vertices[2].position.y = 0.2187f;
				_vertices[2].bevel.x = 0.5937f;
				_vertices[2].bevel.y = 0.4f;
				_vertices[3].position.x = 1.0f;
				_vertices[3].position.y = 0.2187f;
				_vertices[3].bevel.x = 1.0f;
				_vertices[3].bevel.y = 0.4f;
				_vertices[4].position.x = 1.0f;
				_vertices[4].position.y = 0.7812f;
				_vertices[4].bevel.x = 1.0f;
				_vertices[4].bevel.y = 0.5937f;
				_vertices[5].position.x = 0.4f;
				_vertices[5].position.y = 0.7812f;
				_vertices[5].bevel.x = 0.5937f;
				_vertices[5].bevel.y = 0.5937f;

				_edges = new TileEdge[4];
				_edges[0].hidden		= false;
				_edges[0].start			= 2;
				_edges[0].end			= 5;
				// Edge 0 runs from vertex 2 at (0.4, 0.2187) to vertex 5 at (0.4, 0.7812) with
				// vertex 1 as control. It still carries the straight left side's normal (-1, 0).
				_edges[0].control		= 1;
				_edges[0].fan			= 0;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 3;
				_edges[1].end			= 2;
				_edges[1].control		= -1;
				_edges[1].fan			= 0;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				// The hidden side sits on x = 1.0, between vertex 4 at y = 0.7812 and vertex 3 at
				// y = 0.2187. Like edge ID 1's hidden side, it takes fan -1.
				_edges[2].hidden		= true;
				_edges[2].start			= 4;
				_edges[2].end			= 3;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 5;
				_edges[3].end			= 4;
				_edges[3].control		= -1;
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// Nonzero entries fill 18–23, 26–31, 34–39 and 42–47. The first and last of these
				// runs are all 0.5, and each middle run is a 0.5 followed by five 1s. That gives
				// 10 entries of 1, 14 of 0.5 and 40 of 0.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.5f;
				_heightMap[23]			= 0.5f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.5f;
				_heightMap[47]			= 0.5f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.0f;
				_heightMap[51]			= 0.0f;
				_heightMap[52]			= 0.0f;
				_heightMap[53]			= 0.0f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;

				break;
			// Three edges on four vertices: one visible diagonal and two hidden straight sides
			// along x = 1 and y = 1. Corner ID 1 holds identical values in a separate copy.
			case 3:
				// Vertex 0 at (0.2187, 0.2187) serves only as the diagonal's control and has bevel
				// (0.5, 0.5). Elsewhere in this case, 0.2187 maps to 0.4, as on vertices 1 and 3.
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0.2187f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0.5f;
				_vertices[0].bevel.y = 0.5f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0.4f;
				_vertices[2].position.x = 1.0f;
				_vertices[2].position.y = 1.0f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0.2187f;
				_vertices[3].position.y = 1.0f;
				_vertices[3].bevel.x = 0.4f;
				_vertices[3].bevel.y = 1f;

				// Edge 0 goes from vertex 1 at (1, 0.2187) to vertex 3 at (0.2187, 1) through
				// control 0. Its normal (-0.7, 0.7) combines the -x of a left side with the +y
				// used for the low-y side. Its fan is 2, and both hidden edges use fan -1.
				_edges = new TileEdge[3];				
				_edges[0].hidden		= false;
				_edges[0].start			= 1;
				_edges[0].end			= 3;
				_edges[0].control		= 0;
				_edges[0].fan			= 2;
				_edges[0].normal.x		= -0.7f;
				_edges[0].normal.y		= 0.7f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 2;
				_edges[1].end			= 1;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 1f;
				_edges[1].normal.y		= 0f;
				_edges[2].hidden		= true;
				_edges[2].start			= 3;
				_edges[2].end			= 2;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 0f;
				_edges[2].normal.y		= -1f;

				// Entries 0–17 are 0 and 18–23 are 0.5. From 24 on, every run of eight reads 0, 0,
				// 0.5 and then five 1s, giving 25 entries of 1, 11 of 0.5 and 28 of 0.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.5f;
				_heightMap[23]			= 0.5f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 1.0f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.5f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 1.0f;
				_heightMap[55]			= 1.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.5f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 1.0f;
				_heightMap[62]			= 1.0f;
				_heightMap[63]			= 1.0f;

				break;
			// Six vertices, with vertex 0 at (0.5, 0) left out of every start, end and control.
			// The side on y = 0 is hidden, and the side at y = 0.5937 curves through vertex 4.
			case 4:
				// Vertices 1 and 2 sit on y = 0 with a bevel y of 0 as well. Vertex 4 at (0.5,
				// 1.0) bevels to (0.5, 0.7812), and vertices 3 and 5 at y = 0.5937 both bevel to y
				// = 0.4.
				_vertices = new TileVertex[6];
				_vertices[0].position.x = 0.5f;
				_vertices[0].position.y = 0.0f;
				_vertices[0].bevel.x = 0.5f;
				_vertices[0].bevel.y = 0.0f;
				_vertices[1].position.x = 0.2187f;
				_vertices[1].position.y = 0.0f;
				_vertices[1].bevel.x = 0.4f;
				_vertices[1].bevel.y = 0.0f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 0.0f;
				_vertices[2].bevel.x = 0.5937f;
				_vertices[2].bevel.y = 0.0f;
				_vertices[3].position.x = 0.7812f;
				_vertices[3].position.y = 0.5937f;
				_vertices[3].bevel.x = 0.5937f;
				_vertices[3].bevel.y = 0.4f;
				_vertices[4].position.x = 0.5f;
				_vertices[4].position.y = 1.0f;
				_vertices[4].bevel.x = 0.5f;
				_vertices[4].bevel.y = 0.7812f;
				_vertices[5].position.x = 0.2187f;
				_vertices[5].position.y = 0.5937f;
				_vertices[5].bevel.x = 0.4f;
				_vertices[5].bevel.y = 0.4f;

				// The loop reads 1→5→3→2→1. The two visible straight sides run from y = 0 up to y
				// = 0.5937 at x = 0.2187 and x = 0.7812.
				_edges = new TileEdge[4];
				_edges[0].hidden		= false;
				_edges[0].start			= 1;
				_edges[0].end			= 5;
				_edges[0].control		= -1;
				_edges[0].fan			= 0;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 2;
				_edges[1].end			= 1;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 3;
				_edges[2].end			= 2;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 5;
				_edges[3].end			= 3;
				// Edge 3 starts at vertex 5 and ends at vertex 3, crossing from x = 0.2187 to x =
				// 0.7812 along y = 0.5937, with control vertex 4 beyond it at y = 1.0.
				_edges[3].control		= 4;
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// From 0 to 47, positions 2–5 of each eight-entry run read 0.5, 1, 1, 0.5. Indices
				// 50–53 are all 0.5, and 54–63 are 0. That gives 12 entries of 1, 16 of 0.5 and 36
				// of 0.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.5f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 0.5f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.5f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 0.5f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.0f;
				_heightMap[23]			= 0.0f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0.0f;
				_heightMap[31]			= 0.0f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0.0f;
				_heightMap[39]			= 0.0f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.0f;
				_heightMap[47]			= 0.0f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.5f;
				_heightMap[51]			= 0.5f;
				_heightMap[52]			= 0.5f;
				_heightMap[53]			= 0.5f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;
			
			// Four vertices spanning the full height from y = 0 to y = 1, between x = 0.2187 and x
			// = 0.7812. The sides on y = 0 and y = 1 are hidden, so only the two vertical sides
			// are visible.
			case 5:
				// The bevels pull only x inward, to 0.4 and 0.5937. All four vertices keep y at 0
				// or 1.
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0.2187f;
				_vertices[0].position.y = 0.0f;
				_vertices[0].bevel.x = 0.4f;
				_vertices[0].bevel.y = 0.0f;
				_vertices[1].position.x = 0.7812f;
				_vertices[1].position.y = 0.0f;
				_vertices[1].bevel.x = 0.5937f;
				_vertices[1].bevel.y = 0.0f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 1.0f;
				_vertices[2].bevel.x = 0.5937f;
				_vertices[2].bevel.y = 1.0f;
				_vertices[3].position.x = 0.2187f;
				_vertices[3].position.y = 1.0f;
				_vertices[3].bevel.x = 0.4f;
				_vertices[3].bevel.y = 1.0f;

				// Edge 0 starts at vertex 0 because this table has no unused centre point. The
				// visible sides take fan 2 and fan 0, and neither has a control.
				_edges = new TileEdge[4];
				_edges[0].hidden		= false;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= 2;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// Every eight-entry run from 0 to 63 reads 0, 0, 0.5, 1, 1, 0.5, 0, 0, giving 16
				// entries of 1, 16 of 0.5 and 32 of 0. Entries 0–50 match edge ID 4.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.5f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 0.5f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.5f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 0.5f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.0f;
				_heightMap[23]			= 0.0f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0.0f;
				_heightMap[31]			= 0.0f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0.0f;
				_heightMap[39]			= 0.0f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.0f;
				_heightMap[47]			= 0.0f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.5f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 0.5f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.5f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 0.5f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;

				break;
			// Three edges: hidden sides along y = 0 and x = 1 and one visible diagonal. The
			// diagonal is listed last here, whereas edge ID 3 lists its diagonal first. Corner ID
			// 2 repeats these values.
			case 6:
				// Vertex 3 at (0.2187, 0.7812) is the diagonal's control and bevels to (0.5, 0.5),
				// not to (0.4, 0.5937) as those coordinates map in other cases.
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0.2187f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0.4f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0.7812f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0.5937f;
				_vertices[3].position.x = 0.2187f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0.5f;
				_vertices[3].bevel.y = 0.5f;

				_edges = new TileEdge[3];
				_edges[0].hidden		= true;
				_edges[0].start			= 1;
				_edges[0].end			= 0;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= 0f;
				_edges[0].normal.y		= 1f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 2;
				_edges[1].end			= 1;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 1f;
				_edges[1].normal.y		= 0f;
				// Edge 2 runs from vertex 0 at (0.2187, 0) to vertex 2 at (1, 0.7812) through
				// control 3, with fan 1. Its normal (-0.7, -0.7) pairs the -x of a left side with
				// the -y used for a high-y side.
				_edges[2].hidden		= false;
				_edges[2].start			= 0;
				_edges[2].end			= 2;
				_edges[2].control		= 3;
				_edges[2].fan			= 1;
				_edges[2].normal.x		= -0.7f;
				_edges[2].normal.y		= -0.7f;

				// From 0 to 39, each eight-entry run reads 0, 0, 0.5 and then five 1s. Indices
				// 40–41 are 0, 42–47 are 0.5 and 48–63 are 0. Totals: 25 entries of 1, 11 of 0.5
				// and 28 of 0.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.5f;
				_heightMap[3]			= 1f;
				_heightMap[4]			= 1f;
				_heightMap[5]			= 1f;
				_heightMap[6]			= 1f;
				_heightMap[7]			= 1f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.5f;
				_heightMap[11]			= 1f;
				_heightMap[12]			= 1f;
				_heightMap[13]			= 1f;
				_heightMap[14]			= 1f;
				_heightMap[15]			= 1f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 1f;
				_heightMap[20]			= 1f;
				_heightMap[21]			= 1f;
				_heightMap[22]			= 1f;
				_heightMap[23]			= 1f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1f;
				_heightMap[28]			= 1f;
				_heightMap[29]			= 1f;
				_heightMap[30]			= 1f;
				_heightMap[31]			= 1f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1f;
				_heightMap[36]			= 1f;
				_heightMap[37]			= 1f;
				_heightMap[38]			= 1f;
				_heightMap[39]			= 1f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.5f;
				_heightMap[47]			= 0.5f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.0f;
				_heightMap[51]			= 0.0f;
				_heightMap[52]			= 0.0f;
				_heightMap[53]			= 0.0f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;

			// A full-height rectangle from x = 0.2187 to x = 1 with only its left side, edge 0,
			// visible. Corner ID 3 holds the same numbers.
			case 7:
				// Vertices 0 and 3 at x = 0.2187 bevel to x = 0.4. Vertices 1 and 2 on x = 1 keep
				// a bevel equal to their position.
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0.2187f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0.4f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0.2187f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0.4f;
				_vertices[3].bevel.y = 1f;

				_edges = new TileEdge[4];
				_edges[0].hidden		= false;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= 2;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				// This hidden edge keeps fan 0 instead of -1, so in these tables a hidden flag
				// does not imply fan -1.
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// All eight runs of eight read 0, 0, 0.5 and then five 1s: 40 entries of 1, 8 of
				// 0.5 and 16 of 0. Entries 0–42 match edge ID 6.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.5f;
				_heightMap[3]			= 1f;
				_heightMap[4]			= 1f;
				_heightMap[5]			= 1f;
				_heightMap[6]			= 1f;
				_heightMap[7]			= 1f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.5f;
				_heightMap[11]			= 1f;
				_heightMap[12]			= 1f;
				_heightMap[13]			= 1f;
				_heightMap[14]			= 1f;
				_heightMap[15]			= 1f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 1f;
				_heightMap[20]			= 1f;
				_heightMap[21]			= 1f;
				_heightMap[22]			= 1f;
				_heightMap[23]			= 1f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1f;
				_heightMap[28]			= 1f;
				_heightMap[29]			= 1f;
				_heightMap[30]			= 1f;
				_heightMap[31]			= 1f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1f;
				_heightMap[36]			= 1f;
				_heightMap[37]			= 1f;
				_heightMap[38]			= 1f;
				_heightMap[39]			= 1f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 1f;
				_heightMap[44]			= 1f;
				_heightMap[45]			= 1f;
				_heightMap[46]			= 1f;
				_heightMap[47]			= 1f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.5f;
				_heightMap[51]			= 1f;
				_heightMap[52]			= 1f;
				_heightMap[53]			= 1f;
				_heightMap[54]			= 1f;
				_heightMap[55]			= 1f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.5f;
				_heightMap[59]			= 1f;
				_heightMap[60]			= 1f;
				_heightMap[61]			= 1f;
				_heightMap[62]			= 1f;
				_heightMap[63]			= 1f;

				break;
			
			// Six vertices, with vertex 0 at (0, 0.5) unused as a start, end or control. The side
			// at x = 0 is hidden, and the side at x = 0.5937 curves out through vertex 3 at (1,
			// 0.5).
			case 8:
				// Vertices 2 and 4 at x = 0.5937 bevel to x = 0.4, and vertex 3 at x = 1 bevels to
				// 0.7812. Bevels here are therefore not the same function of position as in edge
				// ID 0.
				_vertices = new TileVertex[6];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0.5f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0.5f;
				_vertices[1].position.x = 0f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 0f;
				_vertices[1].bevel.y = 0.4f;
				_vertices[2].position.x = 0.5937f;
				_vertices[2].position.y = 0.2187f;
				_vertices[2].bevel.x = 0.4f;
				_vertices[2].bevel.y = 0.4f;
				_vertices[3].position.x = 1f;
				_vertices[3].position.y = 0.5f;
				_vertices[3].bevel.x = 0.7812f;
				_vertices[3].bevel.y = 0.5f;
				_vertices[4].position.x = 0.5937f;
				_vertices[4].position.y = 0.7812f;
				_vertices[4].bevel.x = 0.4f;
				_vertices[4].bevel.y = 0.5937f;
				_vertices[5].position.x = 0f;
				_vertices[5].position.y = 0.7812f;
				_vertices[5].bevel.x = 0f;
				_vertices[5].bevel.y = 0.5937f;

				// The loop reads 1→5→4→2→1. The straight sides at y = 0.2187 and y = 0.7812 stop
				// at x = 0.5937, where the curved side joins them.
				_edges = new TileEdge[4];			
				_edges[0].hidden		= true;
				_edges[0].start			= 1;
				_edges[0].end			= 5;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 2;
				_edges[1].end			= 1;
				_edges[1].control		= -1;
				_edges[1].fan			= 0;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 4;
				_edges[2].end			= 2;
				// Edge 2 runs from vertex 4 at (0.5937, 0.7812) to vertex 2 at (0.5937, 0.2187)
				// with control 3. It keeps the straight right side's normal (1, 0).
				_edges[2].control		= 3;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 5;
				_edges[3].end			= 4;
				_edges[3].control		= -1;
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// Indices 0–15 and 48–63 are 0. Indices 16–22 and 40–46 are 0.5, with 23 and 47 at
				// 0. Indices 24–29 and 32–37 are 1, and each of those runs ends with a 0.5 and
				// then a 0. Totals: 12 entries of 1, 16 of 0.5 and 36 of 0.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.5f;
				_heightMap[17]			= 0.5f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.5f;
				_heightMap[23]			= 0.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 0.5f;
				_heightMap[31]			= 0.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 0.5f;
				_heightMap[39]			= 0.0f;
				_heightMap[40]			= 0.5f;
				_heightMap[41]			= 0.5f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.5f;
				_heightMap[47]			= 0.0f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.0f;
				_heightMap[51]			= 0.0f;
				_heightMap[52]			= 0.0f;
				_heightMap[53]			= 0.0f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;
			
			// Three edges, with one visible diagonal from vertex 2 at (0.7812, 1) to vertex 0 at
			// (0, 0.2187) through control 1. The sides on x = 0 and y = 1 are hidden. Corner ID 8
			// holds the same values.
			case 9:
				// Vertex 1 at (0.7812, 0.2187) is the control and bevels to (0.5, 0.5). Vertex 2
				// bevels only in x, to 0.5937, and keeps y = 1.
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0.4f;
				_vertices[1].position.x = 0.7812f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 0.5f;
				_vertices[1].bevel.y = 0.5f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 0.5937f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 1f;

				// The normal (0.7, 0.7) on edge 1 pairs +x, as on a right side, with +y, as on the
				// low-y side. Its fan is 3, and the two hidden edges use fan -1.
				_edges = new TileEdge[3];			
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 2;
				_edges[1].end			= 0;
				_edges[1].control		= 1;
				_edges[1].fan			= 3;
				_edges[1].normal.x		= 0.7f;
				_edges[1].normal.y		= 0.7f;
				_edges[2].hidden		= true;
				_edges[2].start			= 3;
				_edges[2].end			= 2;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 0f;
				_edges[2].normal.y		= -1f;

				// Entries 0–15 are 0, 16–21 are 0.5 and 22–23 are 0. Each run of eight from 24
				// reads five 1s, then 0.5, 0, 0. Totals: 25 entries of 1, 11 of 0.5 and 28 of 0.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.5f;
				_heightMap[17]			= 0.5f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.0f;
				_heightMap[23]			= 0.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0.0f;
				_heightMap[31]			= 0.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0.0f;
				_heightMap[39]			= 0.0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.0f;
				_heightMap[47]			= 0.0f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 0.5f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 0.5f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;

				break;
			
			// A full-width band between y = 0.2187 and y = 0.7812. Its two long sides, edges 1 and
			// 3, are visible, and its ends on x = 0 and x = 1 are hidden. Edge ID 15 repeats this
			// whole case value for value.
			case 10:
				// Only y is bevelled, 0.2187 to 0.4 and 0.7812 to 0.5937. Every x stays at 0 or 1.
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0.4f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0.4f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0.7812f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0.5937f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 0.5937f;

				// Visible edge 1 carries fan 3 and visible edge 3 carries fan 1. Neither uses a
				// control, so both stay straight.
				_edges = new TileEdge[4];			
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= 3;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= 1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// The entries form flat bands: 0–15 at 0, 16–23 at 0.5, 24–39 at 1, 40–47 at 0.5
				// and 48–63 at 0. That gives 16 entries each of 1 and 0.5 and 32 of 0.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.5f;
				_heightMap[17]			= 0.5f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.5f;
				_heightMap[23]			= 0.5f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 0.5f;
				_heightMap[41]			= 0.5f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.5f;
				_heightMap[47]			= 0.5f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.0f;
				_heightMap[51]			= 0.0f;
				_heightMap[52]			= 0.0f;
				_heightMap[53]			= 0.0f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;
			
			// A full-width block from y = 0.2187 to y = 1 with only the side at y = 0.2187
			// visible. Corner ID 9 holds the same values.
			case 11:
				// Vertices 0 and 1 bevel y to 0.4. Vertices 2 and 3 on y = 1 keep a bevel equal to
				// their position.
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0.4f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0.4f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 1f;

				_edges = new TileEdge[4];			
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= 2;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				// This edge is hidden yet has fan 0 rather than -1, the same pairing as hidden
				// edge 2 in edge ID 7.
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// Entries 0–15 are 0, 16–23 are 0.5 and 24–63 are 1, giving 40 entries of 1, 8 of
				// 0.5 and 16 of 0. The first 40 entries match edge ID 10.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.5f;
				_heightMap[17]			= 0.5f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.5f;
				_heightMap[23]			= 0.5f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 1.0f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 1.0f;
				_heightMap[55]			= 1.0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 1.0f;
				_heightMap[62]			= 1.0f;
				_heightMap[63]			= 1.0f;
				break;


			// Three edges, with one visible diagonal from vertex 3 at (0, 0.7812) to vertex 1 at
			// (0.7812, 0) through control 2 at (0.7812, 0.7812). The sides on x = 0 and y = 0 are
			// hidden. Corner ID 4 repeats these values.
			case 12:
				// Control vertex 2 bevels to (0.5, 0.5). Vertex 1 bevels x to 0.5937, and vertex 3
				// bevels y to 0.5937.
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 0.7812f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 0.5937f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 0.7812f;
				_vertices[2].bevel.x = 0.5f;
				_vertices[2].bevel.y = 0.5f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 0.5937f;

				// The normal (0.7, -0.7) pairs +x with the -y used for high-y sides. The visible
				// edge takes fan 0, and both hidden ones take -1.
				_edges = new TileEdge[3];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 3;
				_edges[2].end			= 1;
				_edges[2].control		= 2;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 0.7f;
				_edges[2].normal.y		= -0.7f;

				// From 0 to 39, each run of eight reads five 1s, then 0.5, 0, 0. Indices 40–45 are
				// 0.5 and 46–63 are 0. Totals: 25 entries of 1, 11 of 0.5 and 28 of 0.
				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 0.5f;
				_heightMap[6]			= 0f;
				_heightMap[7]			= 0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 0.5f;
				_heightMap[14]			= 0f;
				_heightMap[15]			= 0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0f;
				_heightMap[23]			= 0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0f;
				_heightMap[31]			= 0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0f;
				_heightMap[39]			= 0f;
				_heightMap[40]			= 0.5f;
				_heightMap[41]			= 0.5f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0f;
				_heightMap[47]			= 0f;
				_heightMap[48]			= 0f;
				_heightMap[49]			= 0f;
				_heightMap[50]			= 0f;
				_heightMap[51]			= 0f;
				_heightMap[52]			= 0f;
				_heightMap[53]			= 0f;
				_heightMap[54]			= 0f;
				_heightMap[55]			= 0f;
				_heightMap[56]			= 0f;
				_heightMap[57]			= 0f;
				_heightMap[58]			= 0f;
				_heightMap[59]			= 0f;
				_heightMap[60]			= 0f;
				_heightMap[61]			= 0f;
				_heightMap[62]			= 0f;
				_heightMap[63]			= 0f;

				break;

			// A full-height block from x = 0 to x = 0.7812 with only its right side, edge 2,
			// visible. Corner ID 12 holds the same values.
			case 13:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 0.7812f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 0.5937f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 0.5937f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 1f;

				// Hidden edge 0 keeps fan 2. The visible edge 2 has fan 0 and no control.
				_edges = new TileEdge[4];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= 2;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// All eight runs read five 1s, then 0.5, 0, 0, giving 40 entries of 1, 8 of 0.5
				// and 16 of 0. Entries 0–39 match edge ID 12.
				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 0.5f;
				_heightMap[6]			= 0f;
				_heightMap[7]			= 0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 0.5f;
				_heightMap[14]			= 0f;
				_heightMap[15]			= 0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0f;
				_heightMap[23]			= 0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0f;
				_heightMap[31]			= 0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0f;
				_heightMap[39]			= 0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0f;
				_heightMap[47]			= 0f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 0.5f;
				_heightMap[54]			= 0f;
				_heightMap[55]			= 0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 0.5f;
				_heightMap[62]			= 0f;
				_heightMap[63]			= 0f;
				break;

			// A full-width block from y = 0 to y = 0.7812 with only the side at y = 0.7812
			// visible. Corner ID 6 holds the same values.
			case 14:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0.7812f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0.5937f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 0.5937f;

				// Hidden edge 1 carries fan 2 and visible edge 3 carries fan 0. In edge ID 11 it
				// is the other way round: visible edge 1 has fan 2 and hidden edge 3 has fan 0.
				_edges = new TileEdge[4];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= 2;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// Entries 0–39 are 1, 40–47 are 0.5 and 48–63 are 0, giving 40 entries of 1, 8 of
				// 0.5 and 16 of 0.
				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 1.0f;
				_heightMap[6]			= 1.0f;
				_heightMap[7]			= 1.0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 1.0f;
				_heightMap[14]			= 1.0f;
				_heightMap[15]			= 1.0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 1.0f;
				_heightMap[22]			= 1.0f;
				_heightMap[23]			= 1.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 0.5f;
				_heightMap[41]			= 0.5f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.5f;
				_heightMap[47]			= 0.5f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.0f;
				_heightMap[51]			= 0.0f;
				_heightMap[52]			= 0.0f;
				_heightMap[53]			= 0.0f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;

			// Holds exactly the vertex, edge and height values of edge ID 10 as a separate literal
			// copy. The two IDs build equal but distinct instances, and an edit to one does not
			// reach the other.
			case 15:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0.4f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0.4f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0.7812f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0.5937f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 0.5937f;

				_edges = new TileEdge[4];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= 3;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= 1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// The same five bands as ID 10, with 16 entries each of 1 and 0.5 and 32 of 0.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.5f;
				_heightMap[17]			= 0.5f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.5f;
				_heightMap[23]			= 0.5f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 0.5f;
				_heightMap[41]			= 0.5f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.5f;
				_heightMap[47]			= 0.5f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.0f;
				_heightMap[51]			= 0.0f;
				_heightMap[52]			= 0.0f;
				_heightMap[53]			= 0.0f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;
			
			}
		}

		/// <summary>
		/// Has the same structure as InitEdgeGeometry, with its own table for IDs 0 to 15 and no
		/// default, so unknown IDs leave the arrays null here too. Nine IDs repeat an edge table
		/// value for value: corner 0, 1, 2, 3, 4, 6, 8, 9 and 12 match edge 0, 3, 6, 7, 12, 14, 9,
		/// 11 and 13. Corner 5, 7, 10, 11, 13, 14 and 15 have no edge twin.
		/// </summary>
		private void InitCornerGeometry()
		{
			switch(ID)
			{
			// The same five vertices, four visible edges and height values as edge ID 0, written
			// out again. The two tiles are still built and cached as separate instances.
			case 0:
				_vertices = new TileVertex[5];
				_vertices[0].position.x = 0.5f;
				_vertices[0].position.y = 0.5f;
				_vertices[0].bevel.x = 0.5f;
				_vertices[0].bevel.y = 0.5f;
				_vertices[1].position.x = 0.2187f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 0.4f;
				_vertices[1].bevel.y = 0.4f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 0.2187f;
				_vertices[2].bevel.x = 0.5937f;
				_vertices[2].bevel.y = 0.4f;
				_vertices[3].position.x = 0.7812f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0.5937f;
				_vertices[3].bevel.y = 0.5937f;
				_vertices[4].position.x = 0.2187f;
				_vertices[4].position.y = 0.7812f;
				_vertices[4].bevel.x = 0.4f;
				_vertices[4].bevel.y = 0.5937f;

				_edges = new TileEdge[4];
				_edges[0].hidden		= false;
				_edges[0].start			= 1;
				_edges[0].end			= 4;
				_edges[0].control		= -1;
				_edges[0].fan			= 0;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 2;
				_edges[1].end			= 1;
				_edges[1].control		= -1;
				_edges[1].fan			= 0;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 3;
				_edges[2].end			= 2;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 4;
				_edges[3].end			= 3;
				_edges[3].control		= -1;
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.0f;
				_heightMap[23]			= 0.0f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0.0f;
				_heightMap[31]			= 0.0f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0.0f;
				_heightMap[39]			= 0.0f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.0f;
				_heightMap[47]			= 0.0f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.0f;
				_heightMap[51]			= 0.0f;
				_heightMap[52]			= 0.0f;
				_heightMap[53]			= 0.0f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;
			// Matches edge ID 3 value for value: one visible diagonal through control vertex 0,
			// and hidden sides on x = 1 and y = 1.
			case 1:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0.2187f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0.5f;
				_vertices[0].bevel.y = 0.5f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0.4f;
				_vertices[2].position.x = 1.0f;
				_vertices[2].position.y = 1.0f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0.2187f;
				_vertices[3].position.y = 1.0f;
				_vertices[3].bevel.x = 0.4f;
				_vertices[3].bevel.y = 1f;

				_edges = new TileEdge[3];				
				_edges[0].hidden		= false;
				_edges[0].start			= 1;
				_edges[0].end			= 3;
				_edges[0].control		= 0;
				_edges[0].fan			= 2;
				_edges[0].normal.x		= -0.7f;
				_edges[0].normal.y		= 0.7f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 2;
				_edges[1].end			= 1;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 1f;
				_edges[1].normal.y		= 0f;
				_edges[2].hidden		= true;
				_edges[2].start			= 3;
				_edges[2].end			= 2;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 0f;
				_edges[2].normal.y		= -1f;

				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.5f;
				_heightMap[23]			= 0.5f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 1.0f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.5f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 1.0f;
				_heightMap[55]			= 1.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.5f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 1.0f;
				_heightMap[62]			= 1.0f;
				_heightMap[63]			= 1.0f;

				break;
			
			// Matches edge ID 6. The visible diagonal is edge 2, running from vertex 0 to vertex 2
			// through control 3 after two hidden sides.
			case 2:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0.2187f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0.4f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0.7812f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0.5937f;
				_vertices[3].position.x = 0.2187f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0.5f;
				_vertices[3].bevel.y = 0.5f;

				_edges = new TileEdge[3];
				_edges[0].hidden		= true;
				_edges[0].start			= 1;
				_edges[0].end			= 0;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= 0f;
				_edges[0].normal.y		= 1f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 2;
				_edges[1].end			= 1;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 1f;
				_edges[1].normal.y		= 0f;
				_edges[2].hidden		= false;
				_edges[2].start			= 0;
				_edges[2].end			= 2;
				_edges[2].control		= 3;
				_edges[2].fan			= 1;
				_edges[2].normal.x		= -0.7f;
				_edges[2].normal.y		= -0.7f;

				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.5f;
				_heightMap[3]			= 1f;
				_heightMap[4]			= 1f;
				_heightMap[5]			= 1f;
				_heightMap[6]			= 1f;
				_heightMap[7]			= 1f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.5f;
				_heightMap[11]			= 1f;
				_heightMap[12]			= 1f;
				_heightMap[13]			= 1f;
				_heightMap[14]			= 1f;
				_heightMap[15]			= 1f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 1f;
				_heightMap[20]			= 1f;
				_heightMap[21]			= 1f;
				_heightMap[22]			= 1f;
				_heightMap[23]			= 1f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1f;
				_heightMap[28]			= 1f;
				_heightMap[29]			= 1f;
				_heightMap[30]			= 1f;
				_heightMap[31]			= 1f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1f;
				_heightMap[36]			= 1f;
				_heightMap[37]			= 1f;
				_heightMap[38]			= 1f;
				_heightMap[39]			= 1f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.5f;
				_heightMap[47]			= 0.5f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.0f;
				_heightMap[51]			= 0.0f;
				_heightMap[52]			= 0.0f;
				_heightMap[53]			= 0.0f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.0f;
				_heightMap[59]			= 0.0f;
				_heightMap[60]			= 0.0f;
				_heightMap[61]			= 0.0f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;

			// Matches edge ID 7: a full-height rectangle from x = 0.2187, whose hidden edge 2
			// keeps fan 0.
			case 3:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0.2187f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0.4f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0.2187f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0.4f;
				_vertices[3].bevel.y = 1f;

				_edges = new TileEdge[4];
				_edges[0].hidden		= false;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= 2;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.5f;
				_heightMap[3]			= 1f;
				_heightMap[4]			= 1f;
				_heightMap[5]			= 1f;
				_heightMap[6]			= 1f;
				_heightMap[7]			= 1f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.5f;
				_heightMap[11]			= 1f;
				_heightMap[12]			= 1f;
				_heightMap[13]			= 1f;
				_heightMap[14]			= 1f;
				_heightMap[15]			= 1f;
				_heightMap[16]			= 0.0f;
				_heightMap[17]			= 0.0f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 1f;
				_heightMap[20]			= 1f;
				_heightMap[21]			= 1f;
				_heightMap[22]			= 1f;
				_heightMap[23]			= 1f;
				_heightMap[24]			= 0.0f;
				_heightMap[25]			= 0.0f;
				_heightMap[26]			= 0.5f;
				_heightMap[27]			= 1f;
				_heightMap[28]			= 1f;
				_heightMap[29]			= 1f;
				_heightMap[30]			= 1f;
				_heightMap[31]			= 1f;
				_heightMap[32]			= 0.0f;
				_heightMap[33]			= 0.0f;
				_heightMap[34]			= 0.5f;
				_heightMap[35]			= 1f;
				_heightMap[36]			= 1f;
				_heightMap[37]			= 1f;
				_heightMap[38]			= 1f;
				_heightMap[39]			= 1f;
				_heightMap[40]			= 0.0f;
				_heightMap[41]			= 0.0f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 1f;
				_heightMap[44]			= 1f;
				_heightMap[45]			= 1f;
				_heightMap[46]			= 1f;
				_heightMap[47]			= 1f;
				_heightMap[48]			= 0.0f;
				_heightMap[49]			= 0.0f;
				_heightMap[50]			= 0.5f;
				_heightMap[51]			= 1f;
				_heightMap[52]			= 1f;
				_heightMap[53]			= 1f;
				_heightMap[54]			= 1f;
				_heightMap[55]			= 1f;
				_heightMap[56]			= 0.0f;
				_heightMap[57]			= 0.0f;
				_heightMap[58]			= 0.5f;
				_heightMap[59]			= 1f;
				_heightMap[60]			= 1f;
				_heightMap[61]			= 1f;
				_heightMap[62]			= 1f;
				_heightMap[63]			= 1f;

				break;
			
			// Matches edge ID 12: a diagonal from vertex 3 to vertex 1, bent through control
			// vertex 2 at (0.7812, 0.7812).
			case 4:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 0.7812f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 0.5937f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 0.7812f;
				_vertices[2].bevel.x = 0.5f;
				_vertices[2].bevel.y = 0.5f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 0.5937f;

				_edges = new TileEdge[3];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 3;
				_edges[2].end			= 1;
				_edges[2].control		= 2;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 0.7f;
				_edges[2].normal.y		= -0.7f;

				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 0.5f;
				_heightMap[6]			= 0f;
				_heightMap[7]			= 0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 0.5f;
				_heightMap[14]			= 0f;
				_heightMap[15]			= 0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0f;
				_heightMap[23]			= 0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0f;
				_heightMap[31]			= 0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0f;
				_heightMap[39]			= 0f;
				_heightMap[40]			= 0.5f;
				_heightMap[41]			= 0.5f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0f;
				_heightMap[47]			= 0f;
				_heightMap[48]			= 0f;
				_heightMap[49]			= 0f;
				_heightMap[50]			= 0f;
				_heightMap[51]			= 0f;
				_heightMap[52]			= 0f;
				_heightMap[53]			= 0f;
				_heightMap[54]			= 0f;
				_heightMap[55]			= 0f;
				_heightMap[56]			= 0f;
				_heightMap[57]			= 0f;
				_heightMap[58]			= 0f;
				_heightMap[59]			= 0f;
				_heightMap[60]			= 0f;
				_heightMap[61]			= 0f;
				_heightMap[62]			= 0f;
				_heightMap[63]			= 0f;
				break;
			
			// Six vertices and six edges cut two opposite corners of the full square. One visible
			// diagonal runs from (1, 0.2187) to (0.7812, 0), and another from (0, 0.7812) to
			// (0.2187, 1). Neither uses a control, so every control here is -1.
			case 5:
				// The vertices run (0,0), (0.7812,0), (1,0.2187), (1,1), (0.2187,1), (0,0.7812).
				// Each edge k starts at vertex k, and edge 0 closes the loop by ending at vertex
				// 5.
				_vertices = new TileVertex[6];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 0.7812f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 0.5937f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0.2187f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0.4f;
				_vertices[3].position.x = 1f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 1f;
				_vertices[3].bevel.y = 1f;
				_vertices[4].position.x = 0.2187f;
				_vertices[4].position.y = 1f;
				_vertices[4].bevel.x = 0.4f;
				_vertices[4].bevel.y = 1f;
				_vertices[5].position.x = 0f;
				_vertices[5].position.y = 0.7812f;
				_vertices[5].bevel.x = 0f;
				_vertices[5].bevel.y = 0.5937f;

				// Visible edge 2 has fan 3 and normal (0.7, 0.7), and visible edge 5 has fan 0 and
				// normal (-0.7, -0.7). Hidden edges 1 and 4 share those fans, 3 and 0, while
				// hidden edges 0 and 3 use -1.
				_edges = new TileEdge[6];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 5;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= 3;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 3;
				_edges[2].normal.x		= 0.7f;
				_edges[2].normal.y		= 0.7f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 1f;
				_edges[3].normal.y		= 0f;
				_edges[4].hidden		= true;
				_edges[4].start			= 4;
				_edges[4].end			= 3;
				_edges[4].control		= -1;
				_edges[4].fan			= 0;
				_edges[4].normal.x		= 0f;
				_edges[4].normal.y		= -1f;
				_edges[5].hidden		= false;
				_edges[5].start			= 5;
				_edges[5].end			= 4;
				_edges[5].control		= -1;
				_edges[5].fan			= 0;
				_edges[5].normal.x		= -0.7f;
				_edges[5].normal.y		= -0.7f;

				// There are 52 entries of 1, 6 of 0.5 and 6 of 0. The zeros are 6, 7, 15, 48, 56
				// and 57, and the 0.5 entries are 5, 14, 23, 40, 49 and 58.
				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 0.5f;
				_heightMap[6]			= 0f;
				_heightMap[7]			= 0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 1.0f;
				_heightMap[14]			= 0.5f;
				_heightMap[15]			= 0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 1.0f;
				_heightMap[22]			= 1.0f;
				_heightMap[23]			= 0.5f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 0.5f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 1.0f;
				_heightMap[48]			= 0f;
				_heightMap[49]			= 0.5f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 1.0f;
				_heightMap[55]			= 1.0f;
				_heightMap[56]			= 0f;
				_heightMap[57]			= 0f;
				_heightMap[58]			= 0.5f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 1.0f;
				_heightMap[62]			= 1.0f;
				_heightMap[63]			= 1.0f;

				break;

			// Matches edge ID 14: a full-width block down to y = 0.7812 with only edge 3 visible.
			case 6:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0.7812f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0.5937f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 0.5937f;

				_edges = new TileEdge[4];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= 2;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 1.0f;
				_heightMap[6]			= 1.0f;
				_heightMap[7]			= 1.0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 1.0f;
				_heightMap[14]			= 1.0f;
				_heightMap[15]			= 1.0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 1.0f;
				_heightMap[22]			= 1.0f;
				_heightMap[23]			= 1.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 0.5f;
				_heightMap[41]			= 0.5f;
				_heightMap[42]			= 0.5f;
				_heightMap[43]			= 0.5f;
				_heightMap[44]			= 0.5f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.5f;
				_heightMap[47]			= 0.5f;
				_heightMap[48]			= 0f;
				_heightMap[49]			= 0f;
				_heightMap[50]			= 0f;
				_heightMap[51]			= 0f;
				_heightMap[52]			= 0f;
				_heightMap[53]			= 0f;
				_heightMap[54]			= 0f;
				_heightMap[55]			= 0f;
				_heightMap[56]			= 0f;
				_heightMap[57]			= 0f;
				_heightMap[58]			= 0f;
				_heightMap[59]			= 0f;
				_heightMap[60]			= 0f;
				_heightMap[61]			= 0f;
				_heightMap[62]			= 0f;
				_heightMap[63]			= 0f;

				break;

			// Five vertices on the full square with one corner cut; only edge 4, from (0, 0.7812)
			// to (0.2187, 1), is visible. Edges 0 and 2 are hidden yet carry fans 1 and 3, and
			// edge 4 repeats fan 1.
			case 7:
				// Vertex 3 bevels x from 0.2187 to 0.4, and vertex 4 bevels y from 0.7812 to
				// 0.5937. The three square corners keep a bevel equal to their position.
				_vertices = new TileVertex[5];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0.2187f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0.4f;
				_vertices[3].bevel.y = 1f;
				_vertices[4].position.x = 0f;
				_vertices[4].position.y = 0.7812f;
				_vertices[4].bevel.x = 0f;
				_vertices[4].bevel.y = 0.5937f;

				// Edge 0 runs from vertex 0 to vertex 4, so the loop is 0→4→3→2→1→0. The cut
				// corner between vertices 4 and 3 replaces the square's corner at (0, 1).
				_edges = new TileEdge[5];	
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 4;
				_edges[0].control		= -1;
				_edges[0].fan			= 1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 3;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;
				_edges[4].hidden		= false;
				_edges[4].start			= 4;
				_edges[4].end			= 3;
				_edges[4].control		= -1;
				_edges[4].fan			= 1;
				_edges[4].normal.x		= -0.7f;
				_edges[4].normal.y		= -0.7f;

				// Entries 0–39 are all 1. The only entries below 1 are 40, 49 and 58 at 0.5 and
				// 48, 56 and 57 at 0, leaving 58 entries of 1. Entries 40–63 match corner ID 5.
				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 1.0f;
				_heightMap[6]			= 1.0f;
				_heightMap[7]			= 1.0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 1.0f;
				_heightMap[14]			= 1.0f;
				_heightMap[15]			= 1.0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 1.0f;
				_heightMap[22]			= 1.0f;
				_heightMap[23]			= 1.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 0.5f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 1.0f;
				_heightMap[48]			= 0f;
				_heightMap[49]			= 0.5f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 1.0f;
				_heightMap[55]			= 1.0f;
				_heightMap[56]			= 0f;
				_heightMap[57]			= 0f;
				_heightMap[58]			= 0.5f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 1.0f;
				_heightMap[62]			= 1.0f;
				_heightMap[63]			= 1.0f;

				break;
			
			// Matches edge ID 9: one visible diagonal, edge 1, from vertex 2 to vertex 0 through
			// control 1.
			case 8:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0.4f;
				_vertices[1].position.x = 0.7812f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 0.5f;
				_vertices[1].bevel.y = 0.5f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 0.5937f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 1f;

				_edges = new TileEdge[3];			
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 2;
				_edges[1].end			= 0;
				_edges[1].control		= 1;
				_edges[1].fan			= 3;
				_edges[1].normal.x		= 0.7f;
				_edges[1].normal.y		= 0.7f;
				_edges[2].hidden		= true;
				_edges[2].start			= 3;
				_edges[2].end			= 2;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 0f;
				_edges[2].normal.y		= -1f;

				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.5f;
				_heightMap[17]			= 0.5f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.0f;
				_heightMap[23]			= 0.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0.0f;
				_heightMap[31]			= 0.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0.0f;
				_heightMap[39]			= 0.0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0.0f;
				_heightMap[47]			= 0.0f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 0.5f;
				_heightMap[54]			= 0.0f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 0.5f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;
			
			// Matches edge ID 11: only the side on y = 0.2187 is visible, and hidden edge 3 keeps
			// fan 0.
			case 9:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0.4f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0.2187f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0.4f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 1f;

				_edges = new TileEdge[4];			
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= 2;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.0f;
				_heightMap[3]			= 0.0f;
				_heightMap[4]			= 0.0f;
				_heightMap[5]			= 0.0f;
				_heightMap[6]			= 0.0f;
				_heightMap[7]			= 0.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.0f;
				_heightMap[10]			= 0.0f;
				_heightMap[11]			= 0.0f;
				_heightMap[12]			= 0.0f;
				_heightMap[13]			= 0.0f;
				_heightMap[14]			= 0.0f;
				_heightMap[15]			= 0.0f;
				_heightMap[16]			= 0.5f;
				_heightMap[17]			= 0.5f;
				_heightMap[18]			= 0.5f;
				_heightMap[19]			= 0.5f;
				_heightMap[20]			= 0.5f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0.5f;
				_heightMap[23]			= 0.5f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 1.0f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 1.0f;
				_heightMap[55]			= 1.0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 1.0f;
				_heightMap[62]			= 1.0f;
				_heightMap[63]			= 1.0f;

				break;
			
			// Six vertices cut the other two opposite corners of the square. Visible diagonals run
			// from (0.2187, 0) to (0, 0.2187) and from (0.7812, 1) to (1, 0.7812), neither with a
			// control.
			case 10:
				// As in corner ID 5, edge k starts at vertex k and edge 0 ends at vertex 5.
				// Following each end into the next start gives the loop 0→5→4→3→2→1→0.
				_vertices = new TileVertex[6];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0.4f;
				_vertices[1].position.x = 0.2187f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 0.4f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0f;
				_vertices[3].position.x = 1f;
				_vertices[3].position.y = 0.7812f;
				_vertices[3].bevel.x = 1f;
				_vertices[3].bevel.y = 0.5937f;
				_vertices[4].position.x = 0.7812f;
				_vertices[4].position.y = 1f;
				_vertices[4].bevel.x = 0.5937f;
				_vertices[4].bevel.y = 1f;
				_vertices[5].position.x = 0f;
				_vertices[5].position.y = 1f;
				_vertices[5].bevel.x = 0f;
				_vertices[5].bevel.y = 1f;

				// Every edge except 0 and 3 has a fan other than -1. Visible edges 1 and 4 take 5
				// and 2, and hidden edges 2 and 5 take 4 and 1. The normals (-0.7, 0.7) and (0.7,
				// -0.7) sit on the two diagonals.
				_edges =  new TileEdge[6];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 5;
				_edges[0].control		= -1;
				_edges[0].fan			= -1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= 5;
				_edges[1].normal.x		= -0.7f;
				_edges[1].normal.y		= 0.7f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 4;
				_edges[2].normal.x		= 0f;
				_edges[2].normal.y		= 1f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 1f;
				_edges[3].normal.y		= 0f;
				_edges[4].hidden		= false;
				_edges[4].start			= 4;
				_edges[4].end			= 3;
				_edges[4].control		= -1;
				_edges[4].fan			= 2;
				_edges[4].normal.x		= 0.7f;
				_edges[4].normal.y		= -0.7f;
				_edges[5].hidden		= true;
				_edges[5].start			= 5;
				_edges[5].end			= 4;
				_edges[5].control		= -1;
				_edges[5].fan			= 1;
				_edges[5].normal.x		= 0f;
				_edges[5].normal.y		= -1f;

				// There are 52 entries of 1, 6 of 0.5 and 6 of 0. The zeros are at 0, 1, 8, 55, 62
				// and 63, and the 0.5 entries at 2, 9, 16, 47, 54 and 61.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.5f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 1.0f;
				_heightMap[6]			= 1.0f;
				_heightMap[7]			= 1.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.5f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 1.0f;
				_heightMap[14]			= 1.0f;
				_heightMap[15]			= 1.0f;
				_heightMap[16]			= 0.5f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 1.0f;
				_heightMap[22]			= 1.0f;
				_heightMap[23]			= 1.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 0.5f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 0.5f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 0.5f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;
			
			// Five vertices with only the corner at (0, 0) cut. Visible edge 1 runs from (0.2187,
			// 0) to (0, 0.2187) with normal (-0.7, 0.7). Hidden edges 0 and 3 carry fans 3 and 1.
			case 11:
				_vertices = new TileVertex[5];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0.2187f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0.4f;
				_vertices[1].position.x = 0.2187f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 0.4f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0f;
				_vertices[3].position.x = 1f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 1f;
				_vertices[3].bevel.y = 1f;
				_vertices[4].position.x = 0f;
				_vertices[4].position.y = 1f;
				_vertices[4].bevel.x = 0f;
				_vertices[4].bevel.y = 1f;

				_edges =  new TileEdge[5];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 4;
				_edges[0].control		= -1;
				_edges[0].fan			= 3;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= false;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= 3;
				_edges[1].normal.x		= -0.7f;
				_edges[1].normal.y		= 0.7f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= -1;
				_edges[2].normal.x		= 0f;
				_edges[2].normal.y		= 1f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= 1;
				_edges[3].normal.x		= 1f;
				_edges[3].normal.y		= 0f;
				_edges[4].hidden		= true;
				_edges[4].start			= 4;
				_edges[4].end			= 3;
				_edges[4].control		= -1;
				_edges[4].fan			= -1;
				_edges[4].normal.x		= 0f;
				_edges[4].normal.y		= -1f;

				// Only entries 0, 1 and 8 (at 0) and 2, 9 and 16 (at 0.5) fall below 1, leaving 58
				// of the 64 at 1. Entries 0–46 match corner ID 10.
				_heightMap[0]			= 0.0f;
				_heightMap[1]			= 0.0f;
				_heightMap[2]			= 0.5f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 1.0f;
				_heightMap[6]			= 1.0f;
				_heightMap[7]			= 1.0f;
				_heightMap[8]			= 0.0f;
				_heightMap[9]			= 0.5f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 1.0f;
				_heightMap[14]			= 1.0f;
				_heightMap[15]			= 1.0f;
				_heightMap[16]			= 0.5f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 1.0f;
				_heightMap[22]			= 1.0f;
				_heightMap[23]			= 1.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 1.0f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 1.0f;
				_heightMap[55]			= 1.0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 1.0f;
				_heightMap[62]			= 1.0f;
				_heightMap[63]			= 1.0f;

				break;

			// Matches edge ID 13: a full-height block to x = 0.7812 with only edge 2 visible,
			// where hidden edge 0 keeps fan 2.
			case 12:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 0.7812f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 0.5937f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 0.7812f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 0.5937f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 1f;

				_edges = new TileEdge[4];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= 2;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 0.5f;
				_heightMap[6]			= 0f;
				_heightMap[7]			= 0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 0.5f;
				_heightMap[14]			= 0f;
				_heightMap[15]			= 0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 0.5f;
				_heightMap[22]			= 0f;
				_heightMap[23]			= 0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 0.5f;
				_heightMap[30]			= 0f;
				_heightMap[31]			= 0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 0.5f;
				_heightMap[38]			= 0f;
				_heightMap[39]			= 0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 0.5f;
				_heightMap[46]			= 0f;
				_heightMap[47]			= 0f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 0.5f;
				_heightMap[54]			= 0f;
				_heightMap[55]			= 0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 0.5f;
				_heightMap[62]			= 0f;
				_heightMap[63]			= 0f;

				break;

			// Five vertices with only the corner at (1, 0) cut. Visible edge 2 runs from (1,
			// 0.2187) to (0.7812, 0) with normal (0.7, 0.7) and fan 4. The same diagonal, with the
			// same vertex positions, is edge 2 of corner ID 5.
			case 13:
				_vertices = new TileVertex[5];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 0.7812f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 0.5937f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0.2187f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0.4f;
				_vertices[3].position.x = 1f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 1f;
				_vertices[3].bevel.y = 1f;
				_vertices[4].position.x = 0f;
				_vertices[4].position.y = 1f;
				_vertices[4].bevel.x = 0f;
				_vertices[4].bevel.y = 1f;

				_edges = new TileEdge[5];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 4;
				_edges[0].control		= -1;
				_edges[0].fan			= 1;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= false;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 4;
				_edges[2].normal.x		= 0.7f;
				_edges[2].normal.y		= 0.7f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= 4;
				// The integer literal 1 converts implicitly to 1f, so this normal equals (1, 0),
				// like the other right-side edges.
				_edges[3].normal.x		= 1;
				_edges[3].normal.y		= 0f;
				_edges[4].hidden		= true;
				_edges[4].start			= 4;
				_edges[4].end			= 3;
				_edges[4].control		= -1;
				_edges[4].fan			= -1;
				_edges[4].normal.x		= 0f;
				_edges[4].normal.y		= -1f;

				// The entries below 1 are 5, 14 and 23 at 0.5 and 6, 7 and 15 at 0; the other 58
				// are 1. Entries 0–39 match corner ID 5.
				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 0.5f;
				_heightMap[6]			= 0f;
				_heightMap[7]			= 0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 1.0f;
				_heightMap[14]			= 0.5f;
				_heightMap[15]			= 0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 1.0f;
				_heightMap[22]			= 1.0f;
				_heightMap[23]			= 0.5f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 1.0f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 1.0f;
				_heightMap[55]			= 1.0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 1.0f;
				_heightMap[62]			= 1.0f;
				_heightMap[63]			= 1.0f;

				break;

			// Five vertices with only the corner at (1, 1) cut. Visible edge 3 runs from (0.7812,
			// 1) to (1, 0.7812) with normal (0.7, -0.7). Hidden edges 0 and 2 carry fans 3 and 0.
			case 14:
				_vertices = new TileVertex[5];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 0.7812f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 0.5937f;
				_vertices[3].position.x = 0.7812f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0.5937f;
				_vertices[3].bevel.y = 1f;
				_vertices[4].position.x = 0f;
				_vertices[4].position.y = 1f;
				_vertices[4].bevel.x = 0f;
				_vertices[4].bevel.y = 1f;

				_edges = new TileEdge[5];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 4;
				_edges[0].control		= -1;
				_edges[0].fan			= 3;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= false;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= 0;
				_edges[3].normal.x		= 0.7f;
				_edges[3].normal.y		= -0.7f;
				_edges[4].hidden		= true;
				_edges[4].start			= 4;
				_edges[4].end			= 3;
				_edges[4].control		= -1;
				_edges[4].fan			= -1;
				_edges[4].normal.x		= 0f;
				_edges[4].normal.y		= -1f;

				// Entries 0–46 are 1, 47, 54 and 61 are 0.5, and 55, 62 and 63 are 0, so 58
				// entries are 1. Entries 17–63 match corner ID 10.
				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 1.0f;
				_heightMap[6]			= 1.0f;
				_heightMap[7]			= 1.0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 1.0f;
				_heightMap[14]			= 1.0f;
				_heightMap[15]			= 1.0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 1.0f;
				_heightMap[22]			= 1.0f;
				_heightMap[23]			= 1.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 0.5f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 0.5f;
				_heightMap[55]			= 0.0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 0.5f;
				_heightMap[62]			= 0.0f;
				_heightMap[63]			= 0.0f;
				break;

			// The full square from (0,0) to (1,1) with all four edges hidden. Hidden edges 0 and 2
			// still carry fans 2 and 0.
			case 15:
				_vertices = new TileVertex[4];
				_vertices[0].position.x = 0f;
				_vertices[0].position.y = 0f;
				_vertices[0].bevel.x = 0f;
				_vertices[0].bevel.y = 0f;
				_vertices[1].position.x = 1f;
				_vertices[1].position.y = 0f;
				_vertices[1].bevel.x = 1f;
				_vertices[1].bevel.y = 0f;
				_vertices[2].position.x = 1f;
				_vertices[2].position.y = 1f;
				_vertices[2].bevel.x = 1f;
				_vertices[2].bevel.y = 1f;
				_vertices[3].position.x = 0f;
				_vertices[3].position.y = 1f;
				_vertices[3].bevel.x = 0f;
				_vertices[3].bevel.y = 1f;

				_edges = new TileEdge[4];
				_edges[0].hidden		= true;
				_edges[0].start			= 0;
				_edges[0].end			= 3;
				_edges[0].control		= -1;
				_edges[0].fan			= 2;
				_edges[0].normal.x		= -1f;
				_edges[0].normal.y		= 0f;	
				_edges[1].hidden		= true;
				_edges[1].start			= 1;
				_edges[1].end			= 0;
				_edges[1].control		= -1;
				_edges[1].fan			= -1;
				_edges[1].normal.x		= 0f;
				_edges[1].normal.y		= 1f;
				_edges[2].hidden		= true;
				_edges[2].start			= 2;
				_edges[2].end			= 1;
				_edges[2].control		= -1;
				_edges[2].fan			= 0;
				_edges[2].normal.x		= 1f;
				_edges[2].normal.y		= 0f;
				_edges[3].hidden		= true;
				_edges[3].start			= 3;
				_edges[3].end			= 2;
				_edges[3].control		= -1;
				_edges[3].fan			= -1;
				_edges[3].normal.x		= 0f;
				_edges[3].normal.y		= -1f;

				// All 64 entries are 1, making this the only table in the file with no entry below
				// 1.
				_heightMap[0]			= 1.0f;
				_heightMap[1]			= 1.0f;
				_heightMap[2]			= 1.0f;
				_heightMap[3]			= 1.0f;
				_heightMap[4]			= 1.0f;
				_heightMap[5]			= 1.0f;
				_heightMap[6]			= 1.0f;
				_heightMap[7]			= 1.0f;
				_heightMap[8]			= 1.0f;
				_heightMap[9]			= 1.0f;
				_heightMap[10]			= 1.0f;
				_heightMap[11]			= 1.0f;
				_heightMap[12]			= 1.0f;
				_heightMap[13]			= 1.0f;
				_heightMap[14]			= 1.0f;
				_heightMap[15]			= 1.0f;
				_heightMap[16]			= 1.0f;
				_heightMap[17]			= 1.0f;
				_heightMap[18]			= 1.0f;
				_heightMap[19]			= 1.0f;
				_heightMap[20]			= 1.0f;
				_heightMap[21]			= 1.0f;
				_heightMap[22]			= 1.0f;
				_heightMap[23]			= 1.0f;
				_heightMap[24]			= 1.0f;
				_heightMap[25]			= 1.0f;
				_heightMap[26]			= 1.0f;
				_heightMap[27]			= 1.0f;
				_heightMap[28]			= 1.0f;
				_heightMap[29]			= 1.0f;
				_heightMap[30]			= 1.0f;
				_heightMap[31]			= 1.0f;
				_heightMap[32]			= 1.0f;
				_heightMap[33]			= 1.0f;
				_heightMap[34]			= 1.0f;
				_heightMap[35]			= 1.0f;
				_heightMap[36]			= 1.0f;
				_heightMap[37]			= 1.0f;
				_heightMap[38]			= 1.0f;
				_heightMap[39]			= 1.0f;
				_heightMap[40]			= 1.0f;
				_heightMap[41]			= 1.0f;
				_heightMap[42]			= 1.0f;
				_heightMap[43]			= 1.0f;
				_heightMap[44]			= 1.0f;
				_heightMap[45]			= 1.0f;
				_heightMap[46]			= 1.0f;
				_heightMap[47]			= 1.0f;
				_heightMap[48]			= 1.0f;
				_heightMap[49]			= 1.0f;
				_heightMap[50]			= 1.0f;
				_heightMap[51]			= 1.0f;
				_heightMap[52]			= 1.0f;
				_heightMap[53]			= 1.0f;
				_heightMap[54]			= 1.0f;
				_heightMap[55]			= 1.0f;
				_heightMap[56]			= 1.0f;
				_heightMap[57]			= 1.0f;
				_heightMap[58]			= 1.0f;
				_heightMap[59]			= 1.0f;
				_heightMap[60]			= 1.0f;
				_heightMap[61]			= 1.0f;
				_heightMap[62]			= 1.0f;
				_heightMap[63]			= 1.0f;

				break;
			}
		}
		
		//--------------------------------------------------------------------------------------------------------------------------------
		
		public static TileGeometry GetEdgeTile(int ID)
		{
			// Returns the cached tile when there is one; otherwise it builds a tile, stores it and
			// returns it, so repeated calls with the same ID give the same instance. For example,
			// the first GetEdgeTile(3) builds and stores a tile and a second call returns that
			// reference. GetCornerTile(3) still builds its own, different tile, because the corner
			// cache is separate.
			if(_edgeGeometry.ContainsKey(ID))
				return _edgeGeometry[ID];

			// An ID with no case still reaches this line and is stored. GetEdgeTile(99), for
			// instance, caches a tile with null Vertices and Edges and an all-zero heightMap, and
			// later calls return that same tile.
			TileGeometry tile = new TileGeometry(ID, TileGeometry.Mode.Edge);
			// The indexer assignment adds an entry when the key is missing, which the check above
			// has just established.
			_edgeGeometry[ID] = tile;
			return tile;
		}
		/// <summary>
		/// Follows the same check, build and store steps as GetEdgeTile, but against
		/// _cornerGeometry.
		/// </summary>
		public static TileGeometry GetCornerTile(int ID)
		{
			// Each distinct corner ID is built once. Nine corner IDs share values with edge IDs,
			// yet they are still built and stored here separately from the edge cache.
			if(_cornerGeometry.ContainsKey(ID))
				return _cornerGeometry[ID];

			// Builds with Mode.Corner, which sends the constructor to InitCornerGeometry. Corner
			// ID 5 gets its six-vertex, six-edge table only through this path, while edge ID 5 is
			// a four-vertex shape.
			TileGeometry tile = new TileGeometry(ID, TileGeometry.Mode.Corner);
			_cornerGeometry[ID] = tile;
			return tile;
		}

		/// <summary>
		/// Static field initializers run before the first use of either Get method, so the
		/// dictionaries exist even though they are declared after the methods. Keys are the raw ID,
		/// with no range check.
		/// </summary>
		static Dictionary<int, TileGeometry>	_edgeGeometry	= new Dictionary<int, TileGeometry>();
		/// <summary>
		/// Kept apart from _edgeGeometry because the same ID stands for different data in each
		/// mode; one shared dictionary would hand an edge tile to a corner lookup with the same
		/// number.
		/// </summary>
		static Dictionary<int, TileGeometry>	_cornerGeometry	= new Dictionary<int, TileGeometry>();
	}
}
