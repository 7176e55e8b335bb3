/*
 * String collection node: one Collection output and up to 9999 user-added String inputs named
 * Value 0, Value 1 and onward; its collection kind is String.
 */
using UnityEngine;

namespace Lunar.Script.Runtime {
	[Node("Lunar/Input/Collection/String")]
	public class StringCollectionNode : CollectionNode {
		
		public StringCollectionNode () {
		}
		public override void Init(Vector2 pos) {
			CreateOutput("Collection", ConnectionKind.Collection);
			
			InitBox("String Collection", pos);
			AllowInputExpansion(9999, "Value", ConnectionKind.String);
		}
		
		public override ConnectionKind GetCollectionKind() {
			return ConnectionKind.String;
		}
	}
}
