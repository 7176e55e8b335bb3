using UnityEngine;
using Lunar.Script.Runtime;

/// <summary>
/// Declares X, Y and Z number inputs and a Coords output; no evaluation is defined here.
/// </summary>
[Node("Lunar/Input/Constant/Coords")]
public class ConstCoordsNode : Node
{
	public ConstCoordsNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("X", ConnectionKind.Number);
		CreateInput("Y", ConnectionKind.Number);
		CreateInput("Z", ConnectionKind.Number);
		CreateOutput("Coords", ConnectionKind.Coords);
		InitBox("Join Coords", pos);		
	}
}
