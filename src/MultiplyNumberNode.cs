/*
 * Multiplies inputs A and B as whole numbers and gives the product as text on Result,
 * re-evaluating both inputs on every request.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Multiply")]
public class MultiplyNumberNode : Node
{
	private NodeInput _A;
	private NodeInput _B;
	
	public MultiplyNumberNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		_A = CreateInput("A", ConnectionKind.Number);
		_B = CreateInput("B", ConnectionKind.Number);
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("A * B", pos);
	}
    
    public override string EvaluateOutput(NodeOutput output)
    {
	    int a = EvaluateNumber(_A);
	    int b = EvaluateNumber(_B);
	    return (a * b).ToString();
    }
}
