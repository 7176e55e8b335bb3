/*
 * Holds one group of mesh data: triangle indices plus per-vertex positions, normals, tangents and
 * uvs. It is filled either from a Unity Mesh or from a "group" XML node as written by ToXML, and
 * reaches the node and bank above it through its owning MeshObject.
 */
using System;
using System.Text;
using Lunar.XML;
using UnityEngine;
using Lunar.Utils;

namespace Lunar.Geometry {
	public class MeshGroup {
		private MeshObject _object;
		private String _name;

		private int[] indices;
		private Vector3[] positions;
		private Vector3[] normals;
		private Vector4[] tangents;
		private Vector2[] uvs;

		public MeshGroup(MeshObject owner) {
			_object = owner;
		}

		public MeshObject Object {
			get { return _object; }
		}

		public MeshNode Node {
			get { return Object.Node; }
		}

		public MeshBank Bank {
			get { return Node.Bank; }
		}

		public String Name {
			get { return _name; }
		}

		public override string ToString() {
			return Object.ToString() + "." + Name;
		}

		/// <summary>
		/// Copies submesh 0's indices and all four vertex arrays, so the mesh needs normals,
		/// tangents and uvs for every vertex; the name is left unset.
		/// </summary>
		public void Load(Mesh mesh) {
			int[] source = mesh.GetIndices(0);
			indices = new int[source.Length];
			for (int i = 0; i < source.Length; i++) {
				indices[i] = source[i];
			}
			positions = new Vector3[mesh.vertices.Length];
			normals = new Vector3[positions.Length];
			tangents = new Vector4[positions.Length];
			uvs = new Vector2[positions.Length];
			for (int i = 0; i < positions.Length; i++) {
				positions[i] = mesh.vertices[i];
				normals[i] = mesh.normals[i];
				tangents[i] = mesh.tangents[i];
				uvs[i] = mesh.uv[i];
			}
		}

		#region XML

		/// <summary>
		/// Reads only the lower-cased name, the indices and the positions; normals, tangents and
		/// uvs keep their earlier values. Unparsable numbers become 0, and an empty indices value
		/// yields a single index of 0.
		/// </summary>
		public void Load(XMLNode root) {
			_name = root.ReadString("name", String.Empty).ToLower();
			String str = root.ReadString("indices", String.Empty);
			String[] parts = str.Split(',');
			indices = new int[parts.Length];
			for (int i = 0; i < indices.Length; i++) {
				int.TryParse(parts[i], out indices[i]);
			}
			str = root.ReadString("positions", String.Empty);
			parts = str.Split(',');
			positions = new Vector3[parts.Length];
			for (int i = 0; i < positions.Length; i++) {
				// Each position is "x|y|z"; a part with fewer than three fields, including an
				// empty positions value, throws IndexOutOfRangeException.
				String[] coords = parts[i].Split('|');
				Vector3 point = new Vector3();
				float.TryParse(coords[0], out point.x);
				float.TryParse(coords[1], out point.y);
				float.TryParse(coords[2], out point.z);
				positions[i] = point;
			}
		}

		/// <summary>
		/// Writes the name, indices and positions under the tag "group", as Load and MeshObject.Load
		/// read them.
		/// </summary>
		public XMLNode ToXML() {
			XMLNode root = new XMLNode("group", String.Empty);
			root.AddValue("name", _name);
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < indices.Length; i++) {
				if (i > 0) {
					builder.Append(",");
				}
				builder.Append(indices[i].ToString());
			}
			root.AddValue("indices", builder.ToString());
			builder.Length = 0;
			for (int i = 0; i < positions.Length; i++) {
				if (i > 0) {
					builder.Append(",");
				}
				// Example: positions (1,2,3) and (4,5,6) are written as "1|2|3,4|5|6".
				builder.Append(positions[i].x).Append("|").Append(positions[i].y).Append("|").Append(positions[i].z);
			}
			root.AddValue("positions", builder.ToString());
			return root;
		}

		#endregion

	}
}
