/*
 * Divides input A by input B as whole numbers and gives the quotient as text on Result, so 7 / 2
 * gives 3.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Divide")]
public class DivideNumberNode : Node
{
	private NodeInput _A;
	private NodeInput _B;
	
	public DivideNumberNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		_A = CreateInput("A", ConnectionKind.Number);
		_B = CreateInput("B", ConnectionKind.Number);
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("A / B", pos);
	}
    
    public override string EvaluateOutput(NodeOutput output)
    {
	    int a = EvaluateNumber(_A);
	    int b = EvaluateNumber(_B);
	    // C# integer division truncates toward zero, so -7 / 2 gives -3 rather than -4.
	    return (a / b).ToString();
    }
}
