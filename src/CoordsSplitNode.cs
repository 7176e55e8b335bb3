using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// Declares sockets only: one Coords input and X, Y, Z Number outputs.
/// </summary>
[Node("Lunar/Coords/Split")]
public class CoordsSplitNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("Coords", ConnectionKind.Coords);
		CreateOutput ("X", ConnectionKind.Number);
		CreateOutput ("Y", ConnectionKind.Number);
		CreateOutput ("Z", ConnectionKind.Number);
		InitBox ("Split Coords", pos, 0);
	}
}
