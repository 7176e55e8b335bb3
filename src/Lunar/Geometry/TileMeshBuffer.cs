using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Geometry
{
	/// <summary>
	/// Collects the vertex streams and triangles that TileMeshBuilder makes for many tiles;
	/// UpdateMesh copies them into a Mesh. vofs is the index of the next vertex, so it stays equal
	/// to vertices.Count.
	/// </summary>
	public class TileMeshBuffer
	{
		public int vofs;
		public List<Vector3> vertices = new List<Vector3>();
		public List<Vector3> normals = new List<Vector3>();
		public List<bool> isBaked = new List<bool>();
		public List<Vector4> tangents = new List<Vector4>();
		public List<Vector3> uvs0 = new List<Vector3>();
		public List<Color> colors = new List<Color>();
		private List<int> _triangles = new List<int>();

		public void AddTriangle(int a, int b, int c)
		{
			_triangles.Add(a);
			_triangles.Add(b);
			_triangles.Add(c);
		}

		/// <summary>
		/// Replaces the mesh's contents with the buffer: uvs0 goes to UV channel 0 as Vector3, its
		/// z carrying the outline ID.
		/// </summary>
		public void UpdateMesh(Mesh mesh)
		{
			mesh.Clear();
			mesh.vertices = vertices.ToArray();
			mesh.normals = normals.ToArray();
			mesh.tangents = tangents.ToArray();
			mesh.colors = colors.ToArray();
			mesh.SetUVs(0, uvs0);
			mesh.triangles = _triangles.ToArray();
		}
	}
}
