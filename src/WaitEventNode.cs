using System.Collections.Generic;
using UnityEngine;
using Lunar.Script.Runtime;

/// <summary>
/// Holds each flow that arrives until NodeScript.RaiseEvent raises an event on its Channel (the
/// event member's number), then follows Next.
/// </summary>
[Node("Lunar/Flow/Wait/Event")]
public class WaitEventNode : ExecutableNode
{
	private List<NodeScript.Context> waiting = new List<NodeScript.Context>();

	public WaitEventNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);
		CreateInput("Channel", ConnectionKind.Number);
		base.Init(pos);
		InitBox("Wait Event", pos);
	}

	public override void BeforeRun(NodeScript.Context context)
	{
		waiting.Add(context);
	}

	public override Node Run(NodeScript.Context context)
	{
		return waiting.Contains(context) ? this : base.Run(context);
	}

	/// <summary>
	/// Lets every waiting flow go on when channel is this node's Channel.
	/// </summary>
	public void Release(int channel)
	{
		if (channel == EvaluateNumber(Inputs[1])) waiting.Clear();
	}
}
