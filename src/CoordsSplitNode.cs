/*
 * Parses the Coords input and returns one axis, chosen by the output's name.
 */
using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// Splits one Coords input into X, Y, Z Number outputs.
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

	public override string EvaluateOutput (NodeOutput output)
	{
		Vector3 v = ConstCoordsNode.Parse (EvaluateInput (Inputs [0]));
		// Any name other than X or Y yields Z, and the cast truncates toward zero, so 2.7 gives
		// "2" and -2.7 gives "-2".
		return ((int)(output.name == "X" ? v.x : output.name == "Y" ? v.y : v.z)).ToString ();
	}
}
