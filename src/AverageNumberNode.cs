/*
 * Averages any number of expandable Number inputs by integer division, so the result is truncated
 * toward zero.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Average/Number")]
public class AverageNumberNode : Node
{	
	public AverageNumberNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{		
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("Average", pos);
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
	    // Example: inputs 5 and 6 give 11 / 2 = 5. With no inputs the guard skips the division and
	    // 0 is returned.
	    if (Inputs.Count > 0) total = total / Inputs.Count;
	    return total.ToString();	    
    }
}
