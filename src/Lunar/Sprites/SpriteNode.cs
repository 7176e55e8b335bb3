/*
 * Forms the named tree that sprites are organised in. Each node holds SpriteObjects and child
 * nodes in name-keyed maps and keeps a reference to the bank at the root. Load builds the tree
 * from XML and ToXML writes it back in the same shape, while FindSprite and ToString walk it by
 * name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lunar.Graphics;

namespace Lunar.Sprites
{

	public class SpriteNode
	{
		private SpriteBank _bank;
		private SpriteNode _parent;
		protected string _name;

		public Dictionary<string, SpriteObject> objects = new Dictionary<string, SpriteObject>();
		public Dictionary<string, SpriteNode> children = new Dictionary<string, SpriteNode>();



		public SpriteNode(SpriteNode parent, SpriteBank bank)
		{
			_parent = parent;
			// The bank is its own bank, so nodes and objects loaded under it reach it too.
			_bank = bank ?? this as SpriteBank;
		}

		public SpriteBank Bank
		{
			get { return _bank; }
		}

		public SpriteNode Parent
		{
			get { return _parent; }
		}

		public string Name { get { return _name; } }

		public void Cache()
		{
			foreach (var obj in objects.Values) obj.Cache();
            foreach (var node in children.Values) node.Cache();
		}

		public override string ToString()
		{
			// Gives a dotted path from the top, for example "sprites.ui.button" for a node
			// "button" under a node "ui" under the bank.
			if (Parent != null) return Parent.ToString() + "." + Name;
			return Name;
		}

		public SpriteNode GetRoot()
		{
			if (Parent == null || Parent.Bank==null) return this;
			return Parent.GetRoot();
		}

		public SpriteNode FindChild(string name)
		{
			

			// Names are stored lowercased by Load and compared case-sensitively here, so queries
			// must be lowercase.
			if (string.IsNullOrEmpty(name)) return null;

			foreach (var child in children.Values)
				if (child.Name.Equals(name)) return child;
			
			return null;
		}

		public SpriteObject FindSprite(string name)
		{
			

			if (string.IsNullOrEmpty(name)) return null;

			// A dotted name picks a direct child by its first part and looks up the second part
			// inside it. An undotted name is tried here first, then depth first through the
			// children, and the first match wins.
			if (name.Contains("."))
			{
				var bits = name.Split('.');
				if (bits.Length < 2) return null;
				var child = FindChild(bits[0]);
				if (child == null) return null;
				return child.FindSprite(bits[1]);
			}

			if (objects.ContainsKey(name)) return objects[name];

			foreach (var child in children.Values)
			{
				var result = child.FindSprite(name);
				if (result != null) return result;
			}

			return null;
		}

		public virtual void Load(XML.XMLNode root)
		{
			_name = root.ReadString("name", string.Empty, false).ToLower();



			foreach (var node in root.Children)
			{

				// "object" and "sprite" elements load the same way; a later entry with a duplicate
				// name overwrites the earlier one.
				if (node.Name.Equals("object") || node.Name.Equals("sprite"))
				{
					var newObject = new SpriteObject(this);
					newObject.Load(node);
					objects[newObject.Name] = newObject;
					continue;
				}

				if (node.Name.Equals("node"))
				{
					var newNode = new SpriteNode(this, Bank);
					newNode.Load(node);
					children[newNode.Name] = newNode;
					continue;
				}



			}


		}

		public XML.XMLNode ToXML()
		{
			var result = new XML.XMLNode("node", string.Empty);
			result.AddValue("name", _name);
			foreach (var obj in objects.Values) result.AddNode(obj.ToXML());
			foreach (var child in children.Values) result.AddNode(child.ToXML());
			return result;
		}



    }
}
