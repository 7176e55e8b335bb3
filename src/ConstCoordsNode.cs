using UnityEngine;
using Lunar.Script.Runtime;

/// <summary>
/// Joins X, Y and Z number inputs into a Coords output. Coords travel as the text "x,y,z" (whole
/// numbers), which ToText writes and Parse reads for every Coords node.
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

	public override string EvaluateOutput(NodeOutput output)
	{
		return ToText(new Vector3(EvaluateNumber(Inputs[0]), EvaluateNumber(Inputs[1]), EvaluateNumber(Inputs[2])));
	}

	public static string ToText(Vector3 v)
	{
		return Mathf.RoundToInt(v.x) + "," + Mathf.RoundToInt(v.y) + "," + Mathf.RoundToInt(v.z);
	}

	/// <summary>
	/// A missing or unreadable part counts as 0.
	/// </summary>
	public static Vector3 Parse(string text)
	{
		int[] v = new int[3];
		string[] parts = text.Split(',');
		for (int i = 0; i < parts.Length && i < 3; i++) int.TryParse(parts[i], out v[i]);
		return new Vector3(v[0], v[1], v[2]);
	}
}
