/*
 * Object collection node: one Collection output and up to 9999 user-added Object inputs named
 * Value 0, Value 1 and onward; its collection kind is Object.
 */
using UnityEngine;

namespace Lunar.Script.Runtime {
	[Node("Lunar/Input/Collection/Object")]
	public class ObjectCollectionNode : CollectionNode {
		
		public ObjectCollectionNode () {
		}
		public override void Init(Vector2 pos) {
			CreateOutput("Collection", ConnectionKind.Collection);
			
			InitBox("Object Collection", pos);
			AllowInputExpansion(9999, "Value", ConnectionKind.Object);
		}
		
		public override ConnectionKind GetCollectionKind() {
			return ConnectionKind.Object;
		}
	}
}
