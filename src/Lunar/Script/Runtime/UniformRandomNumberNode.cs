/*
 * Produces a random whole number between its Min and Max inputs, both inclusive, drawn anew on
 * each evaluation.
 */
using UnityEngine;

namespace Lunar.Script.Runtime {
	[Node("Lunar/Input/Random/Number/Uniform")]
	public class UniformRandomNumberNode : Node {
		
		private NodeInput _min;
		private NodeInput _max;
		
		public UniformRandomNumberNode () {
		}
		public override void Init(Vector2 pos) {
			_min = CreateInput("Min", ConnectionKind.Number);
			_max = CreateInput("Max", ConnectionKind.Number);
			CreateOutput("Value", ConnectionKind.Number);
			
			InitBox("Uniform Random", pos);
		}
		public override string EvaluateOutput(NodeOutput output) {
			int min = EvaluateNumber(_min);
			int max = EvaluateNumber(_max);
			// Unity's integer Random.Range excludes its upper bound, so max+1 makes Max reachable,
			// e.g. Min 1 and Max 6 give 1 to 6.
			return Random.Range(min, max+1).ToString();
		}
	}
}
