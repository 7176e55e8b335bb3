using UnityEngine;
using Lunar.Script.Editor;

namespace Lunar.Script.Runtime {
	/// <summary>
	/// A socket of a node, input or output. An unconnected socket holds its value in text. The knob
	/// sits outside the node on its side, sidePosition pixels from the node's top (Left, Right) or
	/// left edge (Top, Bottom).
	/// </summary>
	public abstract class NodeKnob {
		public const float KnobSize = 14;
		/// <summary>
		/// Rows start below the title bar; each row is 15 pixels high, as in Node.ResizeLines.
		/// </summary>
		public const float RowTop = 25, RowHeight = 15;
		
		public Node body;
		public string name;
		public ConnectionKind type;
		public string text = "";
		public NodeSide side;
		public float sidePosition;
		
		/// <summary>
		/// Index of this knob among its node's inputs or outputs.
		/// </summary>
		protected abstract int Row { get; }
		
		/// <summary>
		/// Joins the knob to its node; without a sidePosition (NaN) it is placed on its row.
		/// </summary>
		protected void Attach (Node body, string name, ConnectionKind type, NodeSide side, float sidePosition) {
			this.body = body;
			this.name = name;
			this.type = type;
			this.side = side;
			body.nodeKnobs.Add(this);
			if (float.IsNaN(sidePosition)) SetPosition();
			else this.sidePosition = sidePosition;
		}
		
		/// <summary>
		/// Places the knob level with the middle of its row.
		/// </summary>
		public void SetPosition () {
			sidePosition = RowTop + (Row + 0.5f) * RowHeight;
		}
		
		/// <summary>
		/// The knob's rect on screen, just outside the node's edge on its side.
		/// </summary>
		public Rect GetScreenKnob () {
			Rect r = body.rect;
			float x = r.x + sidePosition - KnobSize/2, y = r.y + sidePosition - KnobSize/2;
			switch (side) {
			case NodeSide.Left: x = r.x - KnobSize; break;
			case NodeSide.Right: x = r.x + r.width; break;
			case NodeSide.Top: y = r.y - KnobSize; break;
			default: y = r.y + r.height; break;
			}
			return NodeEditor.CanvasGUIToScreenRect(new Rect(x, y, KnobSize, KnobSize));
		}
		
		/// <summary>
		/// The knob's label in the node's layout row.
		/// </summary>
		public void DisplayLayout () {
			GUILayout.Label(name);
		}
		
		/// <summary>
		/// Knobs are painted by the node editor window, which is not part of this build.
		/// </summary>
		public virtual void DrawKnob () {
		}
	}
}
