/*
 * Counts the items produced by the connected Collection node; with nothing connected the list
 * stays empty and the count is "0".
 */
using System.Collections.Generic;
using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// The number of items of its Collection input.
/// </summary>
[Node("Lunar/Collections/Size")]
public class CollectionSizeNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("Collection", ConnectionKind.Collection);
		CreateOutput ("Count", ConnectionKind.Number);
		InitBox ("Collection Size", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		var values = new List<string> ();
		Inputs [0].connection?.body.EvaluateCollection (values);
		// Outputs are returned as text, so the count travels as a string such as "3".
		return values.Count.ToString ();
	}
}
