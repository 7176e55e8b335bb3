/*
 * Entry flow node with expandable Object Arg outputs. Evaluating one returns the text already held
 * on that output.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Start")]
public class StartNode : ExecutableNode
{	
	public StartNode()
	{
	}

	public override void Init(Vector2 pos)
	{
		base.Init(pos);
		InitBox("Start", pos);
		AllowOutputExpansion(999, "Arg", ConnectionKind.Object, false);
	}
    
    public override string EvaluateOutput(NodeOutput output)
    {
    	return output.text;
    }
}
