using System.Collections.Generic;
using UnityEngine;

using Lunar.Script.Runtime;

/// <summary>
/// Each Generate node takes a shape and a Number count on the "Ammount" socket, and outputs a
/// Collection of that many Coords. Circle spaces them evenly round the circle, from angle 0.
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

	public override ConnectionKind GetCollectionKind ()
	{
		return ConnectionKind.Coords;
	}

	public override void EvaluateCollection (List<string> values)
	{
		Vector3 center = ConstCoordsNode.Parse (EvaluateInput (Inputs [0]));
		int radius = EvaluateNumber (Inputs [1]), count = EvaluateNumber (Inputs [2]);
		for (int i = 0; i < count; i++) {
			float angle = 2 * Mathf.PI * i / count;
			values.Add (ConstCoordsNode.ToText (center + new Vector3 (Mathf.Cos (angle), Mathf.Sin (angle)) * radius));
		}
	}
}

/// <summary>
/// Line takes two Coords endpoints, A and B, instead of a center; the points are evenly spaced
/// from A to B, both ends included.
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

	public override ConnectionKind GetCollectionKind ()
	{
		return ConnectionKind.Coords;
	}

	public override void EvaluateCollection (List<string> values)
	{
		Vector3 a = ConstCoordsNode.Parse (EvaluateInput (Inputs [0])), b = ConstCoordsNode.Parse (EvaluateInput (Inputs [1]));
		int count = EvaluateNumber (Inputs [2]);
		for (int i = 0; i < count; i++)
			values.Add (ConstCoordsNode.ToText (Vector3.Lerp (a, b, count > 1 ? i / (count - 1f) : 0)));
	}
}

/// <summary>
/// Square takes a center and a Size number (the side length); the points are evenly spaced along
/// its outline, from the corner at the lowest x and y.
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

	public override ConnectionKind GetCollectionKind ()
	{
		return ConnectionKind.Coords;
	}

	public override void EvaluateCollection (List<string> values)
	{
		Vector3 center = ConstCoordsNode.Parse (EvaluateInput (Inputs [0]));
		float half = EvaluateNumber (Inputs [1]) / 2f;
		int count = EvaluateNumber (Inputs [2]);
		var corners = new [] { new Vector3 (-half, -half), new Vector3 (half, -half), new Vector3 (half, half), new Vector3 (-half, half) };
		for (int i = 0; i < count; i++) {
			float side = 4f * i / count;
			values.Add (ConstCoordsNode.ToText (center + Vector3.Lerp (corners [(int)side], corners [((int)side + 1) % 4], side - (int)side)));
		}
	}
}
