/*
 * Flow node that passes on only when the number of arrivals counted in ready equals its input
 * count. BeforeRun counts each arrival, Run returns null until the count matches, and AfterRun
 * sets it back to 0.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Wait/Thread")]
public class WaitThreadNode : ExecutableNode
{
	/// <summary>
	/// A single count shared by every context that reaches this node.
	/// </summary>
	private int ready = 0;
		
	public WaitThreadNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		base.Init(pos);
		InitBox("Join", pos);
		AllowInputExpansion(10, "Flow", ConnectionKind.Flow);
	}
	
	public override void BeforeRun(NodeScript.Context context)
	{		
		ready++;
	}
	
	public override void AfterRun(NodeScript.Context context)
	{
		ready = 0;
	}
	
	public override Node Run(NodeScript.Context context)
	{		
		if (ready != Inputs.Count) return null;		
		return base.Run(context);
	}
}
