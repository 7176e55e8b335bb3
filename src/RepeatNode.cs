/*
 * Loop node that runs its Repeat flow Count times, giving Index from 0 to Count − 1. It then
 * deletes its counter and leaves through CounterNode's Run.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Loop/Repeat")]
public class RepeatNode : CounterNode
{
	private NodeInput countInput;
	
	private NodeOutput indexOutput;
	private NodeOutput repeatOutput;
		
	public RepeatNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);
		countInput = CreateInput("Count", ConnectionKind.Number);
		
		repeatOutput = CreateOutput("Repeat", ConnectionKind.Flow);
		indexOutput = CreateOutput("Index", ConnectionKind.Number);
		
		base.Init(pos);
		
		InitBox("Repeat", pos);
	}
	
	public override void BeforeRun(NodeScript.Context context)
	{
		// Count is read only when CreateCounter returns true, so the total is fixed for that loop.
		if (context.CreateCounter(EvaluateLink(breakOutput)))
		{
			// The index starts at -1 because Run increments first. Example: Count 3 gives passes
			// 0, 1 and 2, and the fourth Run ends the loop. A Count of 0 or less ends it on the
			// first Run.
			context.currentCounter.index = -1;
			context.currentCounter.total = EvaluateNumber(countInput);
		}
	}
	
	public override Node Run(NodeScript.Context context)
	{		
		context.currentCounter.index++;
		
		if (context.currentCounter.index >= context.currentCounter.total)
		{
			context.DeleteCounter(this);
			return base.Run(context);
		}
	
		indexOutput.text = context.currentCounter.index.ToString();
	
		return EvaluateLink(repeatOutput);
	}
}
