/*
 * Base for counter nodes: Init creates only the Break flow output, Run continues along it, and
 * each output's value is its stored text.
 */
using Lunar.Script.Runtime;
using UnityEngine;

public abstract class CounterNode : Node
{
	protected NodeOutput breakOutput;

	protected CounterNode ()
	{
	}

	public override void Init (Vector2 pos)
	{
		this.breakOutput = CreateOutput ("Break", ConnectionKind.Flow);
	}

	public override Node Run (NodeScript.Context context)
	{
		return EvaluateLink (this.breakOutput);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		return output.text;
	}
}
