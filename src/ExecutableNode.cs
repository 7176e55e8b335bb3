using Lunar.Script.Runtime;
using UnityEngine;

public abstract class ExecutableNode : Node
{
	private NodeOutput nextOutput;

	protected ExecutableNode ()
	{
	}

	/// <summary>
	/// Creates the Next flow output. DelayNode calls this before adding its own sockets.
	/// </summary>
	public override void Init (Vector2 pos)
	{
		this.nextOutput = CreateOutput ("Next", ConnectionKind.Flow);
	}

	//execute one and only one command, then return the next node in the flow
	public override Node Run (NodeScript.Context context)
	{
		return EvaluateLink (this.nextOutput);
	}
}
