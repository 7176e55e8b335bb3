/*
 * Removes the Value input from an upstream collection. Connecting the Collection socket retypes
 * Value to that collection's item kind, and that kind is reported downstream, or Object when
 * nothing is connected.
 */
using System;
using System.Collections.Generic;
using Lunar.Script.Runtime;
using UnityEngine;

[Node("Lunar/Collections/Remove")]
public class CollectionRemoveNode : Node
{
	private NodeInput collectionInput;
	private NodeInput valueInput;

	protected internal override void OnAddInputConnection (NodeInput input, NodeOutput output)
	{
		base.OnAddInputConnection (input, output);

		if (input == collectionInput) {
			valueInput.type = output.body.GetCollectionKind ();
		}
	}

	public override void Init (Vector2 pos)
	{
		collectionInput = CreateInput ("Collection", ConnectionKind.Collection);
		valueInput = CreateInput ("Value", ConnectionKind.String);
		CreateOutput ("Result", ConnectionKind.Collection);
		InitBox ("Collection Remove", pos, 0);
	}

	public override ConnectionKind GetCollectionKind ()
	{
		if (collectionInput.connection != null)
			return collectionInput.connection.body.GetCollectionKind ();
		return ConnectionKind.Object;
	}

	public override void EvaluateCollection (List<string> values)
	{
		if (collectionInput.connection != null)
			collectionInput.connection.body.EvaluateCollection (values);

		// List.Remove drops only the first match, so with [a, b, a] and Value a the result is [b,
		// a]. A value that is not in the list leaves it unchanged.
		values.Remove (EvaluateInput (valueInput));
	}
}
