/*
 * Flow-control nodes driven by NodeScript.Context: each Run returns the next node to execute, or
 * null. Break and Continue act on context.currentCounter, and Condition picks a branch from a Bool
 * input. Delay returns itself until enough node time has elapsed.
 */
using Lunar.Script.Runtime;
using UnityEngine;

[Node("Lunar/Flow/Loop/Break")]
public class BreakNode : Node
{
	public override void Init (Vector2 pos)
	{
		this.CreateInput ("Previous", ConnectionKind.Flow);
		InitBox ("Break", pos, 0);
	}

	public override Node Run (NodeScript.Context context)
	{
		if (context.currentCounter == null) {
			RaiseError ("Cannot break without a counter");
			return null;
		}

		// The end node is read first so that it is still known after the counter is deleted.
		var next = context.currentCounter.endNode;

		//remove this counter
		context.DeleteCounter (context.currentCounter.startNode);

		return next;
	}
}

[Node("Lunar/Flow/Condition")]
public class ConditionNode : Node
{
	private NodeInput conditionInput;
	private NodeOutput trueOutput;
	private NodeOutput falseOutput;

	public override void Init (Vector2 pos)
	{
		CreateInput ("Previous", ConnectionKind.Flow);
		conditionInput = CreateInput ("Condition", ConnectionKind.Bool);
		trueOutput = CreateOutput ("True", ConnectionKind.Flow);
		falseOutput = CreateOutput ("False", ConnectionKind.Flow);

		InitBox ("Condition", pos, 0);
	}

	public override Node Run (NodeScript.Context context)
	{
		if (EvaluateBool (conditionInput)) {
			return EvaluateLink (trueOutput);
		} else {
			return EvaluateLink (falseOutput);
		}
	}
}

[Node("Lunar/Flow/Loop/Continue")]
public class ContinueNode : Node
{
	public override void Init (Vector2 pos)
	{
		this.CreateInput ("Previous", ConnectionKind.Flow);
		InitBox ("Continue", pos, 0);
	}

	public override Node Run (NodeScript.Context context)
	{
		if (context.currentCounter == null) {
			RaiseError ("Cannot continue without a counter");
			return null;
		}

		// Flow goes back to the counter's start node, and unlike Break the counter is not deleted.
		return context.currentCounter.startNode;
	}
}

[Node("Lunar/Flow/Wait/Delay")]
public class DelayNode : ExecutableNode
{
	private NodeInput _value;

	public override void Init (Vector2 pos)
	{
		base.Init (pos);

		CreateInput ("Previous", ConnectionKind.Flow);
		_value = CreateInput ("Value", ConnectionKind.Number);
		InitBox ("Delay", pos, 0);
	}

	public override Node Run (NodeScript.Context context)
	{
		var timeToWait = EvaluateNumber (_value);
		// Returning this makes the same node run again. With Value 2, it keeps returning itself
		// while EllapsedNodeTime is below 2, then follows Next.
		if (context.EllapsedNodeTime < timeToWait) {
			return this;
		}

		return base.Run (context);
	}
}
