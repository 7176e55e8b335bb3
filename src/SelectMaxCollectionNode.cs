/*
 * Gives the largest whole number in a connected collection, ignoring items that don't parse as
 * int. An empty, unconnected or all-unparsable collection gives 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Select/Max/Collection")]
public class SelectMaxCollectionNode : Node
{
	private NodeInput collectionInput;
	
	public SelectMaxCollectionNode()
	{
	}	
	
	public override void Init(Vector2 pos)
	{				
		collectionInput = CreateInput("Collection", ConnectionKind.Collection);		
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("Select Max", pos);
	}
		
	public override string EvaluateOutput(NodeOutput output)
	{
	    int index = 0;
    	int value;
	    int maxValue = 0;    	
    	List<string> values = new List<string>();
    	collectionInput.connection?.body.EvaluateCollection(values);
    	foreach (string s in values)
    	{
    		if (int.TryParse(s, out value))
    		{
    			// index counts parsed items, so the first one always seeds maxValue. This is what
    			// makes all-negative lists work: -5 and -2 give -2 rather than 0.
    			if (index <= 0 || value > maxValue) maxValue = value;
    			index++;
    		}
    	}
    
    	return maxValue.ToString();	    	
	}
}
