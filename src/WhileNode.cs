/*
 * Loop node that follows Repeat while its Bool Condition holds, giving the pass number on Index.
 * When the condition is false, it deletes its counter and continues through CounterNode's Run.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Loop/While")]
public class WhileNode : CounterNode
{
	private NodeInput conditionInput;
	
	private NodeOutput repeatOutput;
	private NodeOutput indexOutput;
	
	public WhileNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);
		conditionInput = CreateInput("Condition", ConnectionKind.Bool);
		
		repeatOutput = CreateOutput("Repeat", ConnectionKind.Flow);
		indexOutput = CreateOutput("Index", ConnectionKind.Number);
		
		base.Init(pos);
		
		InitBox("Loop While", pos);
	}
	
	public override void BeforeRun(NodeScript.Context context)
	{
		if (context.CreateCounter(EvaluateLink(breakOutput)))
		{		
			// The index starts at -1 and Index shows "0" because Run increments before testing.
			// Since the condition is read on every Run, the first pass has index 0, and a
			// condition that is false at the start runs no pass.
			context.currentCounter.index = -1;
			indexOutput.text = "0";
		}
	}
	
	public override Node Run(NodeScript.Context context)
	{			
		context.currentCounter.index++;
		
		if (!EvaluateBool(conditionInput))
		{
			context.DeleteCounter(this);
			return base.Run(context);
		}
		
		indexOutput.text = context.currentCounter.index.ToString();
		
		return EvaluateLink(repeatOutput);
	}
}
