using UnityEngine;

namespace Lunar.Script.Runtime {
	[Node("Lunar/Input/Random/Object")]
	public class RandomItemNode : Node {
		
		public RandomItemNode () {
		}
		public override void Init(Vector2 pos) {
			// InitBox afterwards fixes this input and both outputs as the minimum counts.
			CreateInput("Collection", ConnectionKind.Collection);
			CreateOutput("Object", ConnectionKind.Object);
			CreateOutput("Value", ConnectionKind.String);
			
			InitBox("Random Item", pos);
		}
	}
}
