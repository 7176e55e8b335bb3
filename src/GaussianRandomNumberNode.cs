/*
 * Gives a random whole number from a Gaussian sample drawn with the Mean and Sigma inputs, scaled
 * by the Max minus Min span and offset by Min.
 */
using UnityEngine;
using Lunar.Script.Runtime;
using Lunar.Utils;

[Node("Lunar/Input/Random/Number/Gaussian")]
public class GaussianRandomNumberNode : Node
{
	private NodeInput _min;
	private NodeInput _max;
	private NodeInput _mean;
	private NodeInput _sigma;
	
	public GaussianRandomNumberNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		_min = CreateInput("Min", ConnectionKind.Number);
		_max = CreateInput("Max", ConnectionKind.Number);
		_mean = CreateInput("Mean", ConnectionKind.Number);
		_sigma = CreateInput("Sigma", ConnectionKind.Number);
		CreateOutput("Value", ConnectionKind.Number);
		InitBox("Gaussian Random", pos);
	}
    
    public override string EvaluateOutput(NodeOutput output)
    {
    	int min = EvaluateNumber(_min);
    	int max = EvaluateNumber(_max);
    	int mean = EvaluateNumber(_mean);
    	int sigma = EvaluateNumber(_sigma);
    	// The result is min + sample × (max − min), cast to int. Example: min 10, max 20 and a
    	// sample of 2 give 30, so the value can fall outside Min to Max.
    	return ((int)(min + MathUtils.RandomGaussian(mean, sigma) * (max - min))).ToString();
    }
}
