/*
 * Loop node that walks a connected collection. BeforeRun opens a counter in the context and loads
 * the items. Each Run then advances the index, publishes the item and index on the outputs and
 * follows Repeat. When the items run out, the counter is deleted and control passes to
 * CounterNode's Run.
 */
using UnityEngine;
using System.Collections.Generic;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Loop/Iterate")]
public class IterateNode : CounterNode
{
	private NodeInput valuesInput;
	
	private NodeOutput repeatOutput;
	private NodeOutput itemOutput;
	private NodeOutput indexOutput;
	
	public IterateNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);
		valuesInput = CreateInput("Values", ConnectionKind.Collection);
		
		repeatOutput = CreateOutput("Repeat", ConnectionKind.Flow);
		itemOutput = CreateOutput("Item", ConnectionKind.Object);
		indexOutput = CreateOutput("Index", ConnectionKind.Number);
		
		base.Init(pos);
		
		InitBox("Iterate", pos);
	}
	
	protected internal override void OnAddInputConnection(NodeInput input, NodeOutput output)
	{
		base.OnAddInputConnection(input, output);
		if (input == valuesInput)
		{
			// The Item output takes the element kind of the connected collection node, for example
			// Number for a NumberCollectionNode.
			itemOutput.type = output.body.GetCollectionKind();
		}
	}	
	
	public override void BeforeRun(NodeScript.Context context)
	{
		// The index and items are set up only when CreateCounter returns true. The Break link is
		// passed to it.
		if (context.CreateCounter(EvaluateLink(breakOutput)))
		{															
			// The index starts at -1 because Run increments before reading it, so the first pass
			// uses item 0.
			context.currentCounter.index = -1;
			context.currentCounter.items = new List<string>();
			valuesInput.connection?.body.EvaluateCollection(context.currentCounter.items);
		}
	}
	
	public override Node Run(NodeScript.Context context)
	{				
		context.currentCounter.index++;
		// Example: with items a and b, the passes see index 0 and 1, and the third Run sees 2 ≥ 2
		// and ends the loop. An empty collection ends the loop on the first Run.
		if (context.currentCounter.items == null || context.currentCounter.index >= context.currentCounter.items.Count)
		{
			context.DeleteCounter(this);
			return base.Run(context);
		}		
		
		indexOutput.text = context.currentCounter.index.ToString();
		itemOutput.text = context.currentCounter.items[context.currentCounter.index];
		
		return EvaluateLink(repeatOutput);
	}
}
