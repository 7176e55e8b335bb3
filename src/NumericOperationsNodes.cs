/*
 * Number comparison nodes and a Bool negation. Each evaluates its inputs, integers through
 * EvaluateNumber and bools through EvaluateBool. Each returns "1" or "0" as text for downstream
 * Bool inputs.
 */
using UnityEngine;

using Lunar.Script.Runtime;

[Node("Lunar/Bool/Inequal/Number")]
public class DifferentNumberNode : Node
{
	private NodeInput inputA;
	private NodeInput inputB;

	public override void Init (Vector2 pos)
	{
		inputA = CreateInput ("A", ConnectionKind.Number);
		inputB = CreateInput ("B", ConnectionKind.Number);
		CreateOutput ("Result", ConnectionKind.Bool);
		InitBox ("A != B", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		// EvaluateNumber yields an integer, so the comparison is exact; A=5, B=5 gives "0" here.
		var a = EvaluateNumber (inputA);
		var b = EvaluateNumber (inputB);
		return a != b ? "1" : "0";
	}
}

[Node("Lunar/Bool/Equal/Number")]
public class EqualNumberNode : Node
{
	private NodeInput inputA;
	private NodeInput inputB;

	public override void Init (Vector2 pos)
	{
		inputA = CreateInput ("A", ConnectionKind.Number);
		inputB = CreateInput ("B", ConnectionKind.Number);
		CreateOutput ("Result", ConnectionKind.Bool);
		InitBox ("A = B", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		var a = EvaluateNumber (inputA);
		var b = EvaluateNumber (inputB);
		// This is the exact complement of the A != B node: the same inputs always give the
		// opposite result.
		return a == b ? "1" : "0";
	}
}

[Node("Lunar/Bool/GreaterThan")]
public class GreaterThanNode : Node
{
	private NodeInput inputA;
	private NodeInput inputB;

	public override void Init (Vector2 pos)
	{
		inputA = CreateInput ("A", ConnectionKind.Number);
		inputB = CreateInput ("B", ConnectionKind.Number);
		CreateOutput ("Result", ConnectionKind.Bool);
		InitBox ("A>B", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		var a = EvaluateNumber (inputA);
		var b = EvaluateNumber (inputB);
		// The comparison is strict, so A=3, B=3 gives "0", and equal values fail both A>B and A<B.
		return a > b ? "1" : "0";
	}
}

[Node("Lunar/Bool/LessThan")]
public class LessThanNode : Node
{
	private NodeInput inputA;
	private NodeInput inputB;

	public override void Init (Vector2 pos)
	{
		inputA = CreateInput ("A", ConnectionKind.Number);
		inputB = CreateInput ("B", ConnectionKind.Number);
		CreateOutput ("Result", ConnectionKind.Bool);
		InitBox ("A<B", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		var a = EvaluateNumber (inputA);
		var b = EvaluateNumber (inputB);
		// With A=2, B=7 this gives "1", while A>B would give "0" for the same inputs.
		return a < b ? "1" : "0";
	}
}

[Node("Lunar/Bool/Logical/Negation")]
public class NegationNode : Node
{
	private NodeInput inputValue;

	public override void Init (Vector2 pos)
	{
		inputValue = CreateInput ("Input", ConnectionKind.Bool);
		CreateOutput ("Result", ConnectionKind.Bool);
		InitBox ("Not", pos, 0);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		var n = EvaluateBool (inputValue);
		// The string results are inverted: a true input gives "0" and a false one gives "1".
		return n ? "0" : "1";
	}
}
