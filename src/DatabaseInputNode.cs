using System;
using UnityEngine;
using Lunar.Database.Core;
using Lunar.Script.Runtime;

/// <summary>
/// The node at Path in the script's Database, as its ID ("" when none). Path is keys or labels
/// (known to the parent's watcher) from the Root, separated by "/", e.g. "5/name".
/// </summary>
[Node("Lunar/Input/Database")]
public class DatabaseInputNode : Node
{
	public DatabaseInputNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Path", ConnectionKind.String);
		CreateOutput("Object", ConnectionKind.Object);
		InitBox("Database Input", pos);
	}

	public override string EvaluateOutput(NodeOutput output)
	{
		LunarNode node = Find(parent.Database.Root, EvaluateInput(Inputs[0]));
		return node == null ? "" : node.ID.ToString();
	}

	/// <summary>
	/// The node at path below node, or null.
	/// </summary>
	public static LunarNode Find(LunarNode node, string path)
	{
		foreach (string label in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
		{
			ulong key;
			if (node == null) return null;
			if (!ulong.TryParse(label, out key) && node.Watcher != null) key = node.Watcher.GetKeyForLabel(label);
			node = node.FindChild(key);
		}
		return node;
	}
}
