/*
 * Flow node that picks one Outcome output at random, weighted by the Percent input at the same
 * position.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Probability")]
public class ProbabilityNode : Node
{
	public ProbabilityNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);
		InitBox("Probability", pos);
		AllowInputExpansion(50, "Percent", ConnectionKind.Number);
		AllowOutputExpansion(50, "Outcome", ConnectionKind.Flow, true);
	}

	public override Node Run(NodeScript.Context context)
	{		
		// The integer overload of Random.Range excludes the upper bound, so value runs from 0 to
		// 99.
		int value = Random.Range(0, 100);
		int total = 0;
		for (int i = 0; i < Outputs.Count; i++)
		{
			// Inputs[0] is the Previous flow, so output i reads its percent from input i + 1.
			int percent = EvaluateNumber(Inputs[i + 1]);					
			// Example: percents 30 and 70 with value 45 miss the band 0–29 and take the band
			// 30–99.
			if (value >= total && value < total + percent)
			{											
				return EvaluateLink(Outputs[i]);				
			}
			total += percent;
		}
		
		// This is reached when value falls past the summed percents, for example when they add to
		// 80 and value is 85.
		RaiseError("Percents dont sum to 100");		
		return null;
	}
}
