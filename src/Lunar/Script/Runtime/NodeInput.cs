using UnityEngine;

namespace Lunar.Script.Runtime {
	/// <summary>
	/// An input socket: linked to at most one output, whose value it reads.
	/// </summary>
	public class NodeInput : NodeKnob {
		public NodeOutput connection;
		/// <summary>
		/// Set on Number inputs that hold an enum value.
		/// </summary>
		public System.Type enumType;
		
		protected override int Row {
			get { return body.Inputs.IndexOf(this); }
		}
		
		/// <summary>
		/// Creates an input and adds it to the node's Inputs and knobs.
		/// </summary>
		public static NodeInput Create (Node body, string name, ConnectionKind type, NodeSide side = NodeSide.Left, float sidePosition = float.NaN) {
			var input = new NodeInput();
			body.Inputs.Add(input);
			input.Attach(body, name, type, side, sidePosition);
			return input;
		}
		
		/// <summary>
		/// Links this input to output, dropping any old link, then tells both nodes.
		/// </summary>
		public void ApplyConnection (NodeOutput output) {
			RemoveConnection();
			connection = output;
			output.connections.Add(this);
			body.OnAddInputConnection(this, output);
			output.body.OnAddOutputConnection(output);
		}
		
		/// <summary>
		/// Unlinks both sides; nothing happens when the input is not linked.
		/// </summary>
		public void RemoveConnection () {
			if (connection == null) return;
			connection.connections.Remove(this);
			connection = null;
		}
	}
}
