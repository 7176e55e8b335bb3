using System;
using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// Declares sockets only. The item is offered as Object, String and Number outputs.
/// </summary>
[Node("Lunar/Collections/secondChannel")]
public class CollectionsecondChannelNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("Collection", ConnectionKind.Collection);
		CreateOutput ("Object", ConnectionKind.Object);
		CreateOutput ("Value", ConnectionKind.String);
		CreateOutput ("Number", ConnectionKind.Number);
		InitBox ("secondChannel Item", pos, 0);
	}
}
