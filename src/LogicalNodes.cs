/*
 * Boolean And, Or and Xor nodes: each reads inputs A and B with EvaluateBool and returns "1" or
 * "0" as text.
 */
using UnityEngine;

using Lunar.Script.Runtime;

[Node("Lunar/Bool/Logical/And")]
public class BoolAndNode : Node
{
	private NodeInput inputA;
	private NodeInput inputB;

	public override void Init (Vector2 pos)
	{
		inputA = CreateInput ("A", ConnectionKind.Bool);
		inputB = CreateInput ("B", ConnectionKind.Bool);
		CreateOutput ("Result", ConnectionKind.Bool);
		InitBox ("And", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		// Both inputs are evaluated before they are combined, so B's node is evaluated even when A
		// alone decides the result.
		var a = EvaluateBool (inputA);
		var b = EvaluateBool (inputB);
		return a && b ? "1" : "0";
	}
}

[Node("Lunar/Bool/Logical/Or")]
public class BoolOrNode : Node
{
	private NodeInput inputA;
	private NodeInput inputB;

	public override void Init (Vector2 pos)
	{
		inputA = CreateInput ("A", ConnectionKind.Bool);
		inputB = CreateInput ("B", ConnectionKind.Bool);
		CreateOutput ("Result", ConnectionKind.Bool);
		InitBox ("Or", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		// As in And, both inputs are evaluated before combining.
		var a = EvaluateBool (inputA);
		var b = EvaluateBool (inputB);
		return a || b ? "1" : "0";
	}
}

[Node("Lunar/Bool/Logical/Xor")]
public class BoolXorNode : Node
{
	private NodeInput inputA;
	private NodeInput inputB;

	public override void Init (Vector2 pos)
	{
		inputA = CreateInput ("A", ConnectionKind.Bool);
		inputB = CreateInput ("B", ConnectionKind.Bool);
		CreateOutput ("Result", ConnectionKind.Bool);
		InitBox ("Xor", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		var a = EvaluateBool (inputA);
		var b = EvaluateBool (inputB);
		// Xor is true when the two bools differ, so A=1, B=0 gives "1" and A=1, B=1 gives "0".
		return a != b ? "1" : "0";
	}
}
