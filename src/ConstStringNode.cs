/*
 * Constant node with a single String output named Value. It declares no evaluation of its own, so
 * the value comes from ConstNode.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Input/Constant/String")]
public class ConstStringNode : ConstNode
{	
	public ConstStringNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateOutput("Value", ConnectionKind.String);
		InitBox("Constant Value", pos);
	}
}
