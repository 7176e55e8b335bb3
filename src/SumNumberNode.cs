/*
 * Adds every expandable Number input and gives the total as text on Result. With no inputs the
 * loop does not run and the result is 0.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Sum/Number")]
public class SumNumberNode : Node
{	
	public SumNumberNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{		
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("Sum", pos);
		AllowInputExpansion(9999, "Number", ConnectionKind.Number);
	}
    
    public override string EvaluateOutput(NodeOutput output)
    {
	    int total = 0;	    
	    for (int i = 0; i < Inputs.Count; i++)
	    {		    	
	    	int value = EvaluateNumber(Inputs[i]);
	    	total = total + value;
	    }    
	    return total.ToString();	    
    }
}
