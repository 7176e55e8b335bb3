using UnityEngine;
using Lunar.Script.Runtime;

/// <summary>
/// Loop node that runs Repeat Count times, Frequency times a second (each pass starts 1/Frequency
/// seconds after the flow came back), with Count from 1 to Count; then continues through Break.
/// </summary>
[Node("Lunar/Utils/Timer")]
public class TimerNode : CounterNode
{	
	private NodeInput frequencyInput;
	private NodeInput countInput;
	private NodeOutput repeatOutput;
	private NodeOutput countOutput;

	public TimerNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Previous", ConnectionKind.Flow);
		frequencyInput = CreateInput("Frequency", ConnectionKind.Number);
		countInput = CreateInput("Count", ConnectionKind.Number);		
		repeatOutput = CreateOutput("Repeat", ConnectionKind.Flow);
		countOutput = CreateOutput("Count", ConnectionKind.Number);
		breakOutput = CreateOutput("Break", ConnectionKind.Flow);		
		InitBox("Timer", pos);
	}

	public override void BeforeRun(NodeScript.Context context)
	{
		if (context.CreateCounter(EvaluateLink(breakOutput)))
		{
			context.currentCounter.index = 0;
			context.currentCounter.total = EvaluateNumber(countInput);
		}
	}

	public override Node Run(NodeScript.Context context)
	{
		if (context.currentCounter.index >= context.currentCounter.total)
		{
			context.DeleteCounter(this);
			return base.Run(context);
		}
		if (context.EllapsedNodeTime < 1f / EvaluateNumber(frequencyInput)) return this;

		countOutput.text = (++context.currentCounter.index).ToString();
		return EvaluateLink(repeatOutput);
	}
}
