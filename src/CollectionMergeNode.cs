/*
 * Concatenates every connected Collection input into the caller's list, in socket order, keeping
 * duplicates and skipping unconnected sockets. The item kind reported downstream is the first
 * connected input's, or Object if none is connected.
 */
using System;
using System.Collections.Generic;
using Lunar.Script.Runtime;
using UnityEngine;

[Node("Lunar/Collections/Merge")]
public class CollectionMergeNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateOutput ("Collection", ConnectionKind.Collection);
		InitBox ("Merge", pos, 0);
		AllowInputExpansion (9999, "Collection", ConnectionKind.Collection);
	}

	public override void EvaluateCollection (List<string> values)
	{
		foreach (var input in Inputs) {
			if (input.connection != null)
				input.connection.body.EvaluateCollection (values);
		}
	}

	public override ConnectionKind GetCollectionKind ()
	{
		foreach (var input in Inputs) {
			if (input.connection != null)
				return input.connection.body.GetCollectionKind ();
		}
		return ConnectionKind.Object;
	}
}
