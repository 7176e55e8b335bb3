using UnityEngine;
using Lunar.Script.Runtime;

/// <summary>
/// Declares Previous, Channel and Next connections; no run logic is defined here.
/// </summary>
[Node("Lunar/Flow/Wait/Event")]
public class WaitEventNode : Node
{
	public WaitEventNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);
		CreateInput("Channel", ConnectionKind.Number);
		CreateOutput("Next", ConnectionKind.Flow);
		InitBox("Wait Event", pos);
	}
}
