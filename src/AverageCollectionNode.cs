/*
 * Averages the whole numbers in a connected collection and gives the result as text on Result.
 * Items that don't parse as int are skipped, and the mean is truncated by integer division.
 */
using UnityEngine;
using System.Collections.Generic;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Average/Collection")]
public class AverageCollectionNode : Node
{
	private NodeInput collectionInput;
	
	public AverageCollectionNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{		
		collectionInput = CreateInput("Collection", ConnectionKind.Collection);		
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("Average", pos);
	}
    
    public override string EvaluateOutput(NodeOutput output)
    {
    	int total = 0;
    	int count = 0;
    	int value;
    	List<string> values = new List<string>();
    	// With no connection the list stays empty, so the result is 0.
    	collectionInput.connection?.body.EvaluateCollection(values);
    	foreach (string s in values)
    	{
    		if (int.TryParse(s, out value))
    		{
    			total += value;
    			count++;
    		}
    	}
    	// The guard skips division when nothing parsed, which gives 0. Example: 3, 4 and "x" give
    	// total 7, count 2, result 3.
    	if (count > 0) total = total / count;
    	return total.ToString();	    	
    }
}
