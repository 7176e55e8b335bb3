using System.Collections.Generic;
using System.IO;
using Lunar.Localization;
using Lunar.Utils;

namespace Lunar.Database.Core
{
	/// <summary>
	/// The node store: allocates node IDs, indexes every node it creates by ID, and saves or loads
	/// the whole tree under its Root.
	/// </summary>
	public class LunarLibrary
	{
		private ulong _lastID;
		private Dictionary<ulong, LunarNode> _nodes = new Dictionary<ulong, LunarNode>();

		public LunarLibrary()
		{
			Root = CreateNode(0, 0, null);
		}

		public LunarNode Root { get; private set; }

		/// <summary>
		/// Picks the localized child that LunarNode.ToString shows.
		/// </summary>
		public Language Language { get; set; }

		public ulong AllocID()
		{
			return ++_lastID;
		}

		/// <summary>
		/// Null for 0 or an ID this library never created.
		/// </summary>
		public LunarNode FindNode(ulong id)
		{
			LunarNode node;
			_nodes.TryGetValue(id, out node);
			return node;
		}

		/// <summary>
		/// An ID of zero allocates a new one; a given ID (from loaded data) moves the allocator past it.
		/// </summary>
		public LunarNode CreateNode(ulong key, ulong id, LunarNode parent)
		{
			LunarNode node = new LunarNode(this, key, id, parent);
			_nodes[node.ID] = node;
			if (node.ID > _lastID)
			{
				_lastID = node.ID;
			}
			return node;
		}

		/// <summary>
		/// Every node from Root down, parents before their children, each written by LunarNode.Save.
		/// </summary>
		public byte[] Save()
		{
			using (MemoryStream s = new MemoryStream())
			{
				using (BinaryWriter w = new BinaryWriter(s))
				{
					SaveNode(Root, w);
				}
				return s.ToArray();
			}
		}

		private void SaveNode(LunarNode node, BinaryWriter writer)
		{
			node.Save(writer);
			foreach (LunarNode child in node.Children)
			{
				SaveNode(child, writer);
			}
		}

		/// <summary>
		/// Reads what Save wrote: each node is found by ID (the Root of a new library has the saved
		/// Root's ID) or created under its parent, then LunarNode.Load reads the rest.
		/// </summary>
		public void Load(byte[] data)
		{
			using (BinaryReader r = new BinaryReader(new MemoryStream(data)))
			{
				while (r.BaseStream.Position < r.BaseStream.Length)
				{
					ulong id = DataUtility.ReadVarInt(r);
					ulong parentID = DataUtility.ReadVarInt(r);
					ulong key = DataUtility.ReadVarInt(r);

					LunarNode node = FindNode(id);
					if (node == null)
					{
						node = CreateNode(key, id, FindNode(parentID));
					}
					node.Load(r);
				}
			}
		}
	}
}
