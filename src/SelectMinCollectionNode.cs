/*
 * Gives the smallest whole number in a connected collection, ignoring items that don't parse as
 * int. An empty, unconnected or all-unparsable collection gives 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Lunar.Script.Runtime;

[Node("Lunar/Math/Select/Min/Collection")]
public class SelectMinCollectionNode : Node
{
	private NodeInput collectionInput;
	
	public SelectMinCollectionNode()
	{
	}	
	
	public override void Init(Vector2 pos)
	{				
		collectionInput = CreateInput("Collection", ConnectionKind.Collection);		
		CreateOutput("Result", ConnectionKind.Number);
		InitBox("Select Min", pos);
	}
		
	public override string EvaluateOutput(NodeOutput output)
	{
	    int index = 0;
    	int value;
	    int minValue = 0;    	
    	List<string> values = new List<string>();
    	collectionInput.connection?.body.EvaluateCollection(values);
    	foreach (string s in values)
    	{
    		if (int.TryParse(s, out value))
    		{
    			// index counts parsed items, so the first one always seeds minValue. This is what
    			// makes all-positive lists work: 5 and 2 give 2 rather than 0.
    			if (index <= 0 || value < minValue) minValue = value;
    			index++;
    		}
    	}
    
    	return minValue.ToString();	    		
	}
}
