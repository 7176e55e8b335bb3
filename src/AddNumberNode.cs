/*
 * Adds inputs A and B as whole numbers and gives the sum as text on the Result output, reading
 * both inputs again each time the output is evaluated.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Add")]
public class AddNumberNode : Node
{
	private NodeInput _A;
	private NodeInput _B;
	
	public AddNumberNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		_A = CreateInput("A", ConnectionKind.Number);
		_B = CreateInput("B", ConnectionKind.Number);
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("A + B", pos);
	}
    
    public override string EvaluateOutput(NodeOutput output)
    {
	    int a = EvaluateNumber(_A);
	    int b = EvaluateNumber(_B);
	    return (a + b).ToString();
    }
}
