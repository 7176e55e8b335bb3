/*
 * A node of a named mesh tree: each node holds mesh objects and child nodes in dictionaries keyed
 * by lower-case name, reads itself recursively from "node" XML and writes back the same shape.
 * Every node carries its parent and the shared MeshBank, which path strings and GetRoot use.
 */
using System;
using System.Collections.Generic;
using Lunar.XML;

namespace Lunar.Geometry {
	public class MeshNode {
		private MeshBank _bank;
		private MeshNode _parent;
		protected String _name;
		public Dictionary<String, MeshObject> objects = new Dictionary<string, MeshObject>();
		public Dictionary<String, MeshNode> children = new Dictionary<String, MeshNode>();

		public MeshNode(MeshNode parent, MeshBank bank) {
			this._parent = parent;
			this._bank = bank;
		}

		public MeshBank Bank {
			get { return _bank; }
		}

		public MeshNode Parent {
			get { return _parent; }
		}

		public String Name {
			get { return _name; }
		}

		public override string ToString() {
			if (Parent != null) {
				return Parent.ToString() + "." + Name;
			}
			return Name;
		}

		/// <summary>
		/// Stops at the first node whose parent has no bank; the MeshBank itself has none, so an
		/// atlas node directly under the bank is the root.
		/// </summary>
		public MeshNode GetRoot() {
			if (Parent == null || Parent.Bank == null) {
				return this;
			}
			return Parent.GetRoot();
		}

		public MeshNode FindChild(String name) {
			if (String.IsNullOrEmpty(name)) {
				return null;
			}
			foreach (MeshNode child in children.Values) {
				if (child.Name.Equals(name)) {
					return child;
				}
			}
			return null;
		}

		/// <summary>
		/// A dotted name selects a direct child by the first segment and searches that child's
		/// subtree for the second; later segments are ignored. Otherwise a direct object wins, then
		/// children are searched depth-first. Names compare exactly, and Load stores them
		/// lower-cased.
		/// </summary>
		public MeshObject FindMesh(String name) {
			if (String.IsNullOrEmpty(name)) {
				return null;
			}
			if (name.Contains(".")) {
				String[] parts = name.Split('.');
				if (parts.Length < 2) {
					return null;
				}
				MeshNode child = FindChild(parts[0]);
				if (child == null) {
					return null;
				}
				return child.FindMesh(parts[1]);
			}
			if (objects.ContainsKey(name)) {
				return objects[name];
			}
			foreach (MeshNode child in children.Values) {
				MeshObject result = child.FindMesh(name);
				if (result != null) {
					return result;
				}
			}
			return null;
		}

		#region XML

		public virtual void Load(XMLNode root) {
			_name = root.ReadString("name", String.Empty).ToLower();
			foreach (XMLNode node in root.Children) {
				// Both "object" and "mesh" tags load a MeshObject; a repeated name replaces the
				// earlier entry, and other tags are ignored.
				if (node.Name.Equals("object") || node.Name.Equals("mesh")) {
					MeshObject mesh = new MeshObject(this);
					mesh.Load(node);
					objects[mesh.Name] = mesh;
				}
				else if (node.Name.Equals("node")) {
					MeshNode child = new MeshNode(this, Bank);
					child.Load(node);
					children[child.Name] = child;
				}
			}
		}

		public XMLNode ToXML() {
			XMLNode root = new XMLNode("node", String.Empty);
			root.AddValue("name", _name);
			foreach (MeshObject obj in objects.Values) {
				root.AddNode(obj.ToXML());
			}
			foreach (MeshNode node in children.Values) {
				root.AddNode(node.ToXML());
			}
			return root;
		}

		#endregion
	}
}
