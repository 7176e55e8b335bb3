/*
 * Gives the smallest value among the expandable Number inputs, or 0 when there are none.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Select/Min/Number")]
public class SelectMinNumberNode : Node
{	
	public SelectMinNumberNode()
	{
	}	
	
	public override void Init(Vector2 pos)
	{						
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("Select Min", pos);
		AllowInputExpansion(9999, "Number", ConnectionKind.Number);
	}
		
	public override string EvaluateOutput(NodeOutput output)
	{
	    int minValue = 0;	    
	    for (int i = 0; i < Inputs.Count; i++)
	    {
	    	int value = EvaluateNumber(Inputs[i]);	    	
    		// The i == 0 test seeds minValue with the first input, so inputs 4 and 9 give 4 rather
    		// than the starting 0.
    		if (i == 0 || value < minValue) minValue = value;
	    }
    
    	return minValue.ToString();	    		
	}
}
