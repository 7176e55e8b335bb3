/*
 * Constant node with a single Number output named Value. It declares no evaluation of its own, so
 * the value comes from ConstNode.
 */
using UnityEngine;
using Lunar.Script.Runtime;

[Node("Lunar/Input/Constant/Number")]
public class ConstNumberNode : ConstNode
{	
	public ConstNumberNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateOutput("Value", ConnectionKind.Number);
		InitBox("Constant Number", pos);
	}
}
