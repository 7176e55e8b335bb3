/*
 * Sorts the upstream collection's items in place by integer value, largest first; items that do
 * not parse as int compare as 0.
 */
using System;
using System.Collections.Generic;
using Lunar.Script.Runtime;
using UnityEngine;

[Node("Lunar/Collections/Sort/Descend")]
public class CollectionSortDescNode : Node
{
	public NodeInput collectionInput;

	public override void Init (Vector2 pos)
	{
		collectionInput = CreateInput ("Collection", ConnectionKind.Collection);
		CreateOutput ("Collection", ConnectionKind.Collection);
		InitBox ("Sort (Descend)", pos, 0);
	}

	public override void EvaluateCollection (List<string> values)
	{
		if (collectionInput.connection != null)
			collectionInput.connection.body.EvaluateCollection (values);
		values.Sort ((x, y) => {
			int.TryParse (x, out int i);
			int.TryParse (y, out int j);
			// Comparing j to i reverses the order, so ["2", "9"] becomes ["9", "2"].
			return j.CompareTo (i);
		});
	}
}
