/*
 * A named mesh under a MeshNode, holding its groups keyed by lower-case name; Load reads only
 * "group" children and ToXML writes them back under an "object" tag.
 */
using System;
using System.Collections.Generic;
using Lunar.XML;

namespace Lunar.Geometry {
	public class MeshObject {
		private MeshNode _node;
		private String _name;
		private Dictionary<String, MeshGroup> _groups = new Dictionary<String, MeshGroup>();

		public MeshObject(MeshNode owner) {
			_node = owner;
		}

		public MeshNode Node {
			get { return _node; }
		}

		public MeshBank Bank {
			get { return Node.Bank; }
		}

		/// <summary>
		/// Gives the dotted path from the tree's top, which starts with "meshes" for nodes under
		/// the bank.
		/// </summary>
		public override string ToString() {
			return Node.ToString() + "." + Name;
		}

		public int GroupCount {
			get { return _groups.Count; }
		}

		public IEnumerable<MeshGroup> Group {
			get { return _groups.Values; }
		}

		public String Name {
			get { return _name; }
		}

		#region XML

		public void Load(XMLNode root) {
			_name = root.ReadString("name", String.Empty).ToLower();
			foreach (XMLNode node in root.Children) {
				if (node.Name.Equals("group")) {
					MeshGroup subset = new MeshGroup(this);
					subset.Load(node);
					_groups[subset.Name] = subset;
				}
			}
		}

		public XMLNode ToXML() {
			XMLNode root = new XMLNode("object", String.Empty);
			root.AddValue("name", _name);
			foreach (MeshGroup subset in _groups.Values) {
				root.AddNode(subset.ToXML());
			}
			return root;
		}

		#endregion

		/// <summary>
		/// Lower-cases the query to match the stored keys, so a null name throws; an unknown name
		/// returns null.
		/// </summary>
		public MeshGroup FindGroup(string name) {
			name = name.ToLower();
			if (_groups.ContainsKey(name)) {
				return _groups[name];
			}
			return null;
		}
	}
}
