/*
 * Flow node that ends its flow. Run logs a message and returns null, so no next node follows, and
 * its expandable String Output inputs are not read here.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Exit")]
public class ExitNode : Node
{
	public ExitNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);
		InitBox("Exit", pos);
		AllowInputExpansion(999, "Output", ConnectionKind.String);
	}

	public override Node Run(NodeScript.Context context)
	{
		Debug.Log("Exiting script...");
		return null;
	}
}
