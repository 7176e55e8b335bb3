using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// The first item is offered as Object, String and Number outputs; an empty collection gives "".
/// </summary>
[Node("Lunar/Collections/First")]
public class CollectionFirstNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("Collection", ConnectionKind.Collection);
		CreateOutput ("Object", ConnectionKind.Object);
		CreateOutput ("Value", ConnectionKind.String);
		CreateOutput ("Number", ConnectionKind.Number);
		InitBox ("First Item", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		var values = new List<string> ();
		Inputs [0].connection?.body.EvaluateCollection (values);
		return values.FirstOrDefault () ?? "";
	}
}
