using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// Declares sockets only: position, center and radius in, Bool out.
/// </summary>
[Node("Lunar/Coords/Near")]
public class CoordNearNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateInput ("Position", ConnectionKind.Coords);
		CreateInput ("Center", ConnectionKind.Coords);
		CreateInput ("Radius", ConnectionKind.Number);
		CreateOutput ("Result", ConnectionKind.Bool);
		InitBox ("Coords Near", pos, 0);
	}
}
