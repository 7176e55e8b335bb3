/*
 * Produces collection A with the items of B taken out. If A is not connected, an error is raised
 * and nothing is added. An unconnected B leaves A unchanged, and the item kind comes from A.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Lunar.Script.Runtime;

[Node("Lunar/Collections/Subtract")]
public class CollectionSubtractNode : Node
{
	private NodeInput inputA;
	private NodeInput inputB;

	public override void Init (Vector2 pos)
	{
		inputA = CreateInput ("A", ConnectionKind.Collection);
		inputB = CreateInput ("B", ConnectionKind.Collection);
		CreateOutput ("Collection", ConnectionKind.Collection);
		InitBox ("A - B", pos, 0);
	}

	public override void EvaluateCollection (List<string> values)
	{
		if (inputA.connection == null) {
			RaiseError ("A cannot be null");
			return;
		}

		inputA.connection.body.EvaluateCollection (values);

		if (inputB.connection != null) {
			var list = new List<string> ();
			inputB.connection.body.EvaluateCollection (list);
			// Each item of B removes one matching occurrence, so A [x, x, y] minus B [x] gives [x,
			// y].
			foreach (var item in list)
				values.Remove (item);
		}
	}

	public override ConnectionKind GetCollectionKind ()
	{
		if (inputA.connection != null)
			return inputA.connection.body.GetCollectionKind ();
		return ConnectionKind.Object;
	}
}
