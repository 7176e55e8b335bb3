/*
 * Lazily created root of the mesh tree: LoadAtlas parses an XML string into a child node keyed by
 * its lower-case name, replacing any earlier node with that name, and Save writes the whole tree
 * as XML, overwriting the file.
 */
using Lunar.XML;
using System;
using System.IO;

namespace Lunar.Geometry {
	public class MeshBank : MeshNode {
		private static MeshBank _instance;

		public MeshBank() : base(null, null) {
			_name = "meshes";
		}

		public static MeshBank Instance {
			get {
				if (_instance == null) {
					_instance = LoadMeshBank();
				}
				return _instance;
			}
		}

		private static MeshBank LoadMeshBank() {
			return new MeshBank();
		}

		public void LoadAtlas(string name, String content) {
			XMLNode root = XMLReader.ReadFromString(content);
			MeshNode node = new MeshNode(this, this);
			node.Load(root);
			children[node.Name] = node;
		}

		public void Save(string fileName) {
			XMLNode atlasList = ToXML();
			string xmlString = XMLWriter.WriteToString(atlasList);
			File.WriteAllText(fileName, xmlString);
		}
	}
}
