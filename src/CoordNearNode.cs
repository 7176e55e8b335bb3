/*
 * Compares the squared distance with the squared radius, which avoids a square root.
 */
using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// True when Position lies within Radius of Center (edge included).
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

	public override string EvaluateOutput (NodeOutput output)
	{
		Vector3 d = ConstCoordsNode.Parse (EvaluateInput (Inputs [0])) - ConstCoordsNode.Parse (EvaluateInput (Inputs [1]));
		int radius = EvaluateNumber (Inputs [2]);
		// Radius is an integer, so with radius 3 and d = (3, 0, 0) the check is 9 <= 9 and gives
		// "1".
		return d.sqrMagnitude <= radius * radius ? "1" : "0";
	}
}
