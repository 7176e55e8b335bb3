/*
 * Gives the largest value among the expandable Number inputs, or 0 when there are none.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Select/Max/Number")]
public class SelectMaxNumberNode : Node
{	
	public SelectMaxNumberNode()
	{
	}	
	
	public override void Init(Vector2 pos)
	{						
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("Select Max", pos);
		AllowInputExpansion(9999, "Number", ConnectionKind.Number);
	}
		
	public override string EvaluateOutput(NodeOutput output)
	{
	    int maxValue = 0;	    
	    for (int i = 0; i < Inputs.Count; i++)
	    {
	    	int value = EvaluateNumber(Inputs[i]);	    	
    		// The i == 0 test seeds maxValue with the first input, so inputs -4 and -9 give -4
    		// rather than the starting 0.
    		if (i == 0 || value > maxValue) maxValue = value;
	    }
    
    	return maxValue.ToString();	    	
	}
}
