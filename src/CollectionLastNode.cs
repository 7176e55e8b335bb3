using System;
using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// Declares sockets only. The last item is offered as Object, String and Number outputs.
/// </summary>
[Node("Lunar/Collections/Last")]
public class CollectionLastNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("Collection", ConnectionKind.Collection);
		CreateOutput ("Object", ConnectionKind.Object);
		CreateOutput ("Value", ConnectionKind.String);
		CreateOutput ("Number", ConnectionKind.Number);
		InitBox ("Last Item", pos, 0);
	}
}
