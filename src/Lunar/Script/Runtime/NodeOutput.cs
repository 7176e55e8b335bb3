using System.Collections.Generic;

namespace Lunar.Script.Runtime {
	/// <summary>
	/// An output socket: feeds any number of inputs.
	/// </summary>
	public class NodeOutput : NodeKnob {
		public List<NodeInput> connections = new List<NodeInput>();
		
		protected override int Row {
			get { return body.Outputs.IndexOf(this); }
		}
		
		/// <summary>
		/// Creates an output and adds it to the node's Outputs and knobs.
		/// </summary>
		public static NodeOutput Create (Node body, string name, ConnectionKind type, NodeSide side = NodeSide.Right, float sidePosition = float.NaN) {
			var output = new NodeOutput();
			body.Outputs.Add(output);
			output.Attach(body, name, type, side, sidePosition);
			return output;
		}
	}
}
