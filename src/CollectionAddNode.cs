/*
 * Appends the Value input to the end of an upstream collection. Connecting the Collection socket
 * retypes Value to that collection's item kind. GetCollectionKind passes the same kind downstream,
 * or Object when nothing is connected.
 */
using System;
using System.Collections.Generic;
using Lunar.Script.Runtime;
using UnityEngine;

[Node("Lunar/Collections/Add")]
public class CollectionAddNode : Node
{
	private NodeInput collectionInput;
	private NodeInput valueInput;

	protected internal override void OnAddInputConnection (NodeInput input, NodeOutput output)
	{
		base.OnAddInputConnection (input, output);

		if (input == collectionInput) {
			// Value is created as String in Init; from here on it takes the item kind of the
			// connected collection.
			valueInput.type = output.body.GetCollectionKind ();
		}
	}

	public override void Init (Vector2 pos)
	{
		collectionInput = CreateInput ("Collection", ConnectionKind.Collection);
		valueInput = CreateInput ("Value", ConnectionKind.String);
		CreateOutput ("Result", ConnectionKind.Collection);
		InitBox ("Collection Add", pos, 0);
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

		values.Add (EvaluateInput (valueInput));
	}
}
