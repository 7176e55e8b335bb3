/*
 * Sorts the upstream collection's items in place by their integer value, smallest first, and
 * reports the upstream item kind downstream.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Lunar.Script.Runtime;

[Node("Lunar/Collections/Sort/Ascend")]
public class CollectionSortAscNode : Node
{
	public NodeInput collectionInput;

	public override void Init (Vector2 pos)
	{
		collectionInput = CreateInput ("Collection", ConnectionKind.Collection);
		CreateOutput ("Collection", ConnectionKind.Collection);
		InitBox ("Sort (Ascend)", pos, 0);
	}

	public override void EvaluateCollection (List<string> values)
	{
		if (collectionInput.connection != null)
			collectionInput.connection.body.EvaluateCollection (values);
		values.Sort ((x, y) => {
			// Items that do not parse as int compare as 0, so ["5", "x", "-2"] sorts to "-2", "x",
			// "5".
			int.TryParse (x, out int i);
			int.TryParse (y, out int j);
			return i.CompareTo (j);
		});
	}

	public override ConnectionKind GetCollectionKind ()
	{
		if (collectionInput.connection != null)
			return collectionInput.connection.body.GetCollectionKind ();
		return ConnectionKind.Object;
	}
}
