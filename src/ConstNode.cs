/*
 * Base for constant nodes whose value is the first output's text, edited in a text field.
 */
using Lunar.Script.Runtime;
using UnityEngine;

public abstract class ConstNode : Node
{
	protected ConstNode ()
	{
	}

	protected override void DrawInputs ()
	{
		base.DrawInputs ();
		this.Outputs [0].text = GUILayout.TextField (this.Outputs [0].text);
	}

	public override string EvaluateOutput (NodeOutput output)
	{
		return output.text;
	}

	protected override int CountLines ()
	{
		var count = base.CountLines ();
		// One extra line makes room for the text field drawn in DrawInputs.
		count++;
		return count;
	}

	public ConstNode SetValue (string val)
	{
		this.Outputs [0].text = val;
		return this;
	}
}
