/*
 * Flow node with expandable Flow inputs whose Run only defers to ExecutableNode, so every incoming
 * flow continues the same way.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Join")]
public class JoinNode : ExecutableNode
{
	public JoinNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		base.Init(pos);
		InitBox("Join", pos);
		AllowInputExpansion(10, "Flow", ConnectionKind.Flow);
	}
	
	public override Node Run(NodeScript.Context context)
	{		
		return base.Run(context);
	}
}
