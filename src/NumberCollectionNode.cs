/*
 * Collection node with expandable Number Value inputs. GetCollectionKind reports Number, and
 * IterateNode copies that onto its Item output type when connected.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Input/Collection/Number")]
public class NumberCollectionNode : CollectionNode
{	
	public NumberCollectionNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{				
		CreateOutput("Collection", ConnectionKind.Collection);
		InitBox("Number Collection", pos);
		AllowInputExpansion(9999, "Value", ConnectionKind.Number);
	}
    
    public override ConnectionKind GetCollectionKind()
    {
    	return ConnectionKind.Number;
    }
}
