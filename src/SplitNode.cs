/*
 * Flow node that forks. Each output after the first starts a new thread in the context, and the
 * current flow continues on the first output.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Split")]
public class SplitNode : Node
{
	public SplitNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);		
		InitBox("Split", pos);		
		AllowOutputExpansion(10, "Flow", ConnectionKind.Flow, false);
	}
	
	public override Node Run(NodeScript.Context context)
	{	
		// With no outputs there is no branch to continue on, so an error is raised and the flow
		// stops.
		if (Outputs.Count <= 0) 
		{
			RaiseError("At least one output flow is required.");
			return null;
		}
				
		for (int i = 1; i < Outputs.Count; i++)
		{					
			context.CreateThread(EvaluateLink(Outputs[i]));
		}
				
		return EvaluateLink(Outputs[0]);
	}
}
