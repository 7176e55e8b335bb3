/*
 * Combines every connected Collection input into the caller's list, keeping the first occurrence
 * of each item in input order. The item kind comes from the first connected input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Lunar.Script.Runtime;

[Node("Lunar/Collections/Union")]
public class CollectionUnionNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateOutput ("Collection", ConnectionKind.Collection);
		InitBox ("Union", pos, 0);
		AllowInputExpansion (9999, "Collection", ConnectionKind.Collection);
	}

	public override void EvaluateCollection (List<string> values)
	{
		foreach (var input in Inputs) {
			if (input.connection != null) {
				var collection = new List<string> ();
				input.connection.body.EvaluateCollection (collection);
				foreach (var item in collection) {
					// Contains also sees items already in the caller's list, so [a, b] and [b, c]
					// yield [a, b, c].
					if (!values.Contains (item)) {
						values.Add (item);
					}
				}
			}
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
