using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// The Generate nodes declare sockets only. Each takes a shape and a Number count on the "Ammount"
/// socket, and outputs a Collection.
/// </summary>
[Node("Lunar/Coords/Generate/Circle")]
public class GenCoordsCircleNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("Center", ConnectionKind.Coords);
		CreateInput ("Radius", ConnectionKind.Number);
		CreateInput ("Ammount", ConnectionKind.Number);
		CreateOutput ("Collection", ConnectionKind.Collection);
		InitBox ("Generate Circle", pos, 0);
	}
}

/// <summary>
/// Line takes two Coords endpoints, A and B, instead of a center.
/// </summary>
[Node("Lunar/Coords/Generate/Line")]
public class GenCoordsLineNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("A", ConnectionKind.Coords);
		CreateInput ("B", ConnectionKind.Coords);
		CreateInput ("Ammount", ConnectionKind.Number);
		CreateOutput ("Collection", ConnectionKind.Collection);
		InitBox ("Generate Line", pos, 0);
	}
}

/// <summary>
/// Square takes a center and a Size number.
/// </summary>
[Node("Lunar/Coords/Generate/Square")]
public class GenCoordsSquareNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("Center", ConnectionKind.Coords);
		CreateInput ("Size", ConnectionKind.Number);
		CreateInput ("Ammount", ConnectionKind.Number);
		CreateOutput ("Collection", ConnectionKind.Collection);
		InitBox ("Generate Square", pos, 0);
	}
}
