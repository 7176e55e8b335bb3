/*
 * Adds the whole numbers in a connected collection, skipping items that don't parse as int.
 */
using UnityEngine;
using System.Collections.Generic;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Sum/Collection")]
public class SumCollectionNode : Node
{
	private NodeInput collectionInput;
	
	public SumCollectionNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{		
		collectionInput = CreateInput("Collection", ConnectionKind.Collection);		
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("Sum", pos);
	}
    
    public override string EvaluateOutput(NodeOutput output)
    {
    	int total = 0;
    	int value;
    	List<string> values = new List<string>();
    	// An unconnected input leaves the list empty, which gives 0. Example: 2, "a" and 5 give 7.
    	collectionInput.connection?.body.EvaluateCollection(values);
    	foreach (string s in values)
    	{
    		if (int.TryParse(s, out value))
    		{
    			total += value;	
    		}
    	}
    	return total.ToString();	    	
    }
}
