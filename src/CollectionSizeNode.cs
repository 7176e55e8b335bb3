using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// Declares sockets only: one Collection input and one Number count.
/// </summary>
[Node("Lunar/Collections/Size")]
public class CollectionSizeNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("Collection", ConnectionKind.Collection);
		CreateOutput ("Count", ConnectionKind.Number);
		InitBox ("Collection Size", pos, 0);
	}
}
