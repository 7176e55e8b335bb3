/*
 * Picks a random entry from the collection wired into its one input; both outputs evaluate the
 * same way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Script.Runtime {
	[Node("Lunar/Input/Random/Object")]
	public class RandomItemNode : Node {
		
		public RandomItemNode () {
		}
		public override void Init(Vector2 pos) {
			CreateInput("Collection", ConnectionKind.Collection);
			CreateOutput("Object", ConnectionKind.Object);
			CreateOutput("Value", ConnectionKind.String);
			
			InitBox("Random Item", pos);
		}
		/// <summary>
		/// Each evaluation draws again; an empty collection gives "".
		/// </summary>
		public override string EvaluateOutput(NodeOutput output) {
			var values = new List<string>();
			// The null-conditional call makes an unconnected input behave like an empty
			// collection.
			Inputs[0].connection?.body.EvaluateCollection(values);
			return values.Count > 0 ? values[Random.Range(0, values.Count)] : "";
		}
	}
}
