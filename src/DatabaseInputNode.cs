using UnityEngine;
using Lunar.Script.Runtime;

/// <summary>
/// Declares a Path string input and an Object output; no lookup is defined here.
/// </summary>
[Node("Lunar/Input/Database")]
public class DatabaseInputNode : Node
{
	public DatabaseInputNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Path", ConnectionKind.String);
		CreateOutput("Object", ConnectionKind.Object);
		InitBox("Database Input", pos);
	}
}
