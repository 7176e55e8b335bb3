using UnityEngine;
using Lunar.Script.Runtime;

/// <summary>
/// Declares an Object and field Name input with Object, Value and Collection outputs.
/// </summary>
[Node("Lunar/Input/Field")]
public class FieldSelectNode : Node
{
	public FieldSelectNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Object", ConnectionKind.Object);
		CreateInput("Name", ConnectionKind.String);
		CreateOutput("Object", ConnectionKind.Object);
		CreateOutput("Value", ConnectionKind.String);
		CreateOutput("Collection", ConnectionKind.Collection);
		InitBox("Field Select", pos);
	}
}
