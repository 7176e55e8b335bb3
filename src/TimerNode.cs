using UnityEngine;
using Lunar.Script.Runtime;

/// <summary>
/// Declares timer connections: Repeat and Break flows plus a Count output; no run logic is defined
/// here.
/// </summary>
[Node("Lunar/Utils/Timer")]
public class TimerNode : Node
{	
	public TimerNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);
		CreateInput("Frequency", ConnectionKind.Number);
		CreateInput("Count", ConnectionKind.Number);		
		CreateOutput("Repeat", ConnectionKind.Flow);
		CreateOutput("Count", ConnectionKind.Number);
		CreateOutput("Break", ConnectionKind.Flow);		
		InitBox("Timer", pos);
	}
}
