/*
 * Base for nodes that build a collection from their own inputs: one item per input, in input
 * order.
 */
using System.Collections.Generic;

using Lunar.Script.Runtime;

public abstract class CollectionNode : Node
{
	protected CollectionNode ()
	{
	}

	public override void EvaluateCollection (List<string> values)
	{
		foreach (var input in Inputs) {
			values.Add (EvaluateInput (input));
		}
	}
}
