/*
 * Abstract base for script graph nodes: it holds the node's input and output slots, its editor box
 * and layout, its save format and its runtime evaluation hooks. Subclasses create slots in Init
 * and then call InitBox, which fixes those slots as the minimum and sizes the box;
 * AllowInputExpansion or AllowOutputExpansion afterwards adds user-growable slots. At run time,
 * values are pulled upstream through EvaluateInput, which asks the connected node's
 * EvaluateOutput.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lunar.Script.Runtime {
	public abstract class Node {
		/// <summary>
		/// Last identifier handed out; shared by all node instances, advanced by InitBox and set
		/// directly by ResetGID.
		/// </summary>
		private static int _lastGID = 0;
		
		public Rect rect = new Rect();
		internal Vector2 contentOffset = Vector2.zero;
		/// <summary>
		/// Every knob of the node, drawn by DrawKnobs; it is kept next to Inputs and Outputs and
		/// can be rebuilt from them by CheckNodeKnobMigration.
		/// </summary>
		public List<NodeKnob> nodeKnobs = new List<NodeKnob>();
        public List<NodeInput> Inputs = new List<NodeInput>();
		public List<NodeOutput> Outputs = new List<NodeOutput>();
		public NodeScript parent;
		public string name;
		
		/// <summary>
		/// -1 means no identifier yet; InitBox assigns one only while it is negative, so a value
		/// already set is kept.
		/// </summary>
		private int _GID = -1;
		
		/// <summary>
		/// Per-instance search state used by the recursive graph walks below; null while no walk
		/// involving this node is open.
		/// </summary>
		private List<Node> recursiveSearchSurpassed;
		private Node startRecursiveSearchNode;
		
		private bool sizableInputs = false;
		protected int minInputs = 0;
		protected int maxInputs = 0;
		protected ConnectionKind extraInputType;
		protected string extraInputName;
		
		private bool sizableOutputs = false;
		protected int minOutputs = 0;
		protected int maxOutputs = 0;
		protected ConnectionKind extraOutputType;
		protected string extraOutputName;
		
		/// <summary>
		/// When true, each added or removed extra input also adds or removes an extra output, and
		/// the output side gets no +/- controls of its own.
		/// </summary>
		private bool linkWithInputs = false;
		
		private int extraLines = 0;
		
		public enum Size {
			Normal,
			Small,
			Wide
		}
		
		protected Node () {
		}
		public abstract void Init(Vector2 pos);

		/// <summary>
		/// Removes the knob from nodeKnobs and detaches it from the feeding output's connection
		/// list; the caller still has to take it out of Inputs, as RemoveInput does.
		/// </summary>
		public void DeleteInput (NodeInput input) {
			for (int i = 0; i < nodeKnobs.Count; i++) {
				if (nodeKnobs[i] == input) {
					nodeKnobs.RemoveAt(i);
					break;
				}
			}
			if (input.connection != null)
				input.connection.connections.Remove(input);
		}
		public void DeleteOutput (NodeOutput output) {
			for (int i = 0; i < nodeKnobs.Count; i++) {
				if (nodeKnobs[i] == output) {
					nodeKnobs.RemoveAt(i);
					break;
				}
			}
			// The loop ends only because each RemoveConnection call takes that input out of this
			// output's list, which is why it always works on index 0.
			while (output.connections.Count > 0)
				output.connections[0].RemoveConnection();
		}
		public void Delete () {
			// Targets are collected first so that removing connections never alters a list while
			// foreach is walking it; inputs fed by this node's outputs are included, cutting both
			// directions.
			List<NodeInput> slots = new List<NodeInput>();
			foreach (NodeInput input in Inputs) {
				slots.Add(input);
			}
			foreach (NodeOutput output in Outputs) {
				foreach (NodeInput input in output.connections) {
					slots.Add(input);
				}
			}
			foreach (NodeInput slot in slots)
				slot.RemoveConnection();
		}
		
		/// <summary>
		/// Create a node of the registered type with the given ID.
		/// </summary>
		public static Node Create (string nodeID, Vector2 position) {
			Node node = NodeTypes.CreateNode(nodeID);
			if (node == null)
				throw new UnityException("Cannot create Node with id "+nodeID+" as no such Node type is registered!");
			node.name = node.GetID;
			node.Init(position);
			return node;
		}
		
		public string GetID {
			get { return GetType().Name; }
		}
		public virtual void DrawNodePropertyEditor () {
		}
		
		/// <summary>
		/// Loading safety.
		/// </summary>
		internal void CheckNodeKnobMigration() {
			// Runs before every knob draw: if nodeKnobs is empty but slots exist, it is rebuilt
			// with all inputs first and then all outputs.
			if (nodeKnobs.Count == 0) {
				if (Inputs.Count != 0 || Outputs.Count != 0) {
					nodeKnobs.AddRange(Inputs.Cast<NodeKnob>());
					nodeKnobs.AddRange(Outputs.Cast<NodeKnob>());
				}
			}
		}

		protected internal virtual void OnDelete () {
		}
		protected internal virtual void OnAddInputConnection(NodeInput input, NodeOutput output) {
		}
		protected internal virtual void OnAddOutputConnection(NodeOutput output) {
		}
		
		protected internal virtual ScriptableObject[] GetScriptableObjects () {
			return new ScriptableObject[0];
		}
		protected internal virtual void CopyScriptableObjects (System.Func<ScriptableObject, ScriptableObject> replaceSerializableObject) {
		}
		
		protected internal virtual void DrawKnobs() {
			CheckNodeKnobMigration();
			foreach (var knob in nodeKnobs) {
				knob.DrawKnob();
			}
		}
		protected internal virtual void DrawConnections() {
		}
		
		/// <summary>
		/// Create an output point on this node.
		/// </summary>
		/// <param name="outputName">Displayname</param>
		/// <param name="outputType"></param>
		public NodeOutput CreateOutput(string outputName, ConnectionKind outputType) {
			return NodeOutput.Create(this, outputName, outputType);
		}
		/// <summary>
		/// Create an output point on this node.
		/// </summary>
		/// <param name="outputName">Displayname</param>
		/// <param name="outputType"></param>
		/// <param name="nodeSide"></param>
		public void CreateOutput(string outputName, ConnectionKind outputType, NodeSide nodeSide) {
			NodeOutput.Create(this, outputName, outputType, nodeSide);
		}
		/// <summary>
		/// Create an output point on this node.
		/// </summary>
		/// <param name="outputName">Displayname</param>
		/// <param name="outputType"></param>
		/// <param name="nodeSide"></param>
		/// <param name="sidePosition">Display order</param>
		public void CreateOutput(string outputName, ConnectionKind outputType, NodeSide nodeSide, float sidePosition) {
			NodeOutput.Create(this, outputName, outputType, nodeSide, sidePosition);
		}
		
		protected void OutputKnob(int outputIdx) {
			if (Event.current.type == EventType.Repaint) Outputs[outputIdx].SetPosition();
		}
		/// <summary>
		/// Get output point at a screen specified position.
		/// </summary>
		/// <returns>null if none found.</returns>
		/// <param name="pos">Position.</param>
		public NodeOutput GetOutputAtPos(Vector2 pos) {
			foreach (var otpt in Outputs) {
				if (otpt.GetScreenKnob().Contains(new Vector3(pos.x, pos.y))) {
					return otpt;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Create an input point on this node.
		/// </summary>
		/// <param name="inputName">Displayname</param>
		/// <param name="inputType"></param>
		public NodeInput CreateInput(string inputName, ConnectionKind inputType) {
			return NodeInput.Create(this, inputName, inputType);
		}
		/// <summary>
		/// Create an input point on this node. The value will be considered an enum.
		/// </summary>
		/// <param name="inputName">Displayname</param>
		/// <param name="enumType"></param>
		public NodeInput CreateInput(string inputName, System.Type enumType) {
			// Enum inputs are plain Number inputs with enumType attached, so they connect like any
			// Number input.
			var input = NodeInput.Create(this, inputName, ConnectionKind.Number);
			input.enumType = enumType;
			return input;
		}
		/// <summary>
		/// Create an input point on this node.
		/// </summary>
		/// <param name="inputName">Displayname</param>
		/// <param name="inputType"></param>
		/// <param name="nodeSide"></param>
		public void CreateInput(string inputName, ConnectionKind inputType, NodeSide nodeSide) {
			NodeInput.Create(this, inputName, inputType, nodeSide);
		}
		/// <summary>
		/// Create an input point on this node.
		/// </summary>
		/// <param name="inputName">Displayname</param>
		/// <param name="inputType"></param>
		/// <param name="nodeSide"></param>
		/// <param name="sidePosition">Display order</param>
		public void CreateInput(string inputName, ConnectionKind inputType, NodeSide nodeSide, float sidePosition) {
			NodeInput.Create(this, inputName, inputType, nodeSide, sidePosition);
		}
		
		protected void InputKnob(int inputIdx) {
			if (Event.current.type == EventType.Repaint) Inputs[inputIdx].SetPosition();
		}
		/// <summary>
		/// Get input point at a screen specified position.
		/// </summary>
		/// <returns>null if none found.</returns>
		/// <param name="pos">Position.</param>
		public NodeInput GetInputAtPos(Vector2 pos) {
			foreach (var input in Inputs) {
				if (input.GetScreenKnob().Contains(new Vector3(pos.x, pos.y))) {
					return input;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks upstream only through connected Flow inputs, returning true when otherNode feeds
		/// this node directly or through other Flow nodes; a node reached again during the walk
		/// counts as no match.
		/// </summary>
		public bool isChildOf(Node otherNode) {
			if (otherNode == null || otherNode == this) return false;
			// BeginRecursiveSearchLoop returns true when this node is re-entered while its own
			// walk is still open, which cuts cycles.
			if (BeginRecursiveSearchLoop()) return false; // Loop caught
			foreach (var input in Inputs) {
				var cons = input.connection;
				// startRecursiveSearchNode is this node at this point, so a connection from the
				// node to itself is skipped.
				if (cons != null && cons.body != startRecursiveSearchNode && cons.type == ConnectionKind.Flow) {
					if (cons.body == otherNode || cons.body.isChildOf(otherNode)) {
						StopRecursiveSearchLoop();
						return true;
					}
				}
			}
			EndRecursiveSearchLoop();
			return false;
		}
		/// <summary>
		/// Follows every connected input, of any kind; a loop is reported when the walk comes back
		/// to a node whose own walk is still open, and that node returns true because it is its own
		/// start.
		/// </summary>
		internal bool isInLoop () {
			if (BeginRecursiveSearchLoop()) return this == startRecursiveSearchNode;
			foreach (var input in Inputs) {
				var cons = input.connection;
				if (cons != null) {
					if (cons.body.isInLoop()) {
						StopRecursiveSearchLoop();
						return true;
					}
				}
			}
			EndRecursiveSearchLoop();
			return false;
		}
		/// <summary>
		/// Search for the input node (goes through all input nodes). Searches two ways:
		/// <para>1. Recursion is specifically allowed.</para>
		/// <para>2. We're linked with the other node.</para>
		/// </summary>
		/// <param name="otherNode">Other node.</param>
		internal bool allowsLoopRecursion (Node otherNode) {
			// otherNode is only checked for null; the result is true when this node or any node
			// upstream through connected inputs overrides AllowRecursion to true.
			if (AllowRecursion) return true;
			if (otherNode == null) return false;
			if (BeginRecursiveSearchLoop()) return false; // Loop caught
			foreach (var input in Inputs) {
				var cons = input.connection;
				if (cons != null && cons.body != startRecursiveSearchNode) {
					if (cons.body.allowsLoopRecursion(otherNode)) {
						StopRecursiveSearchLoop();
						return true;
					}
				}
			}
			EndRecursiveSearchLoop();
			return false;
		}
		/// <summary>
		/// Indicates whether we should ignore recursion in isChildOf etc.
		/// </summary>
		public virtual bool AllowRecursion {
			get { return false; }
		}
		
		/// <summary>
		/// Check if this node has already been searched by the input navigation cycle.
		/// </summary>
		internal bool BeginRecursiveSearchLoop() {
			// Each node opens its own state the first time it is visited, with itself as start, so
			// recursion into another node starts a fresh list there.
			if (startRecursiveSearchNode == null || recursiveSearchSurpassed == null) {
				recursiveSearchSurpassed = new List<Node>();
				startRecursiveSearchNode = this;
			}
			// A node already in its own list has been re-entered by a call still running further
			// up the stack.
			if (recursiveSearchSurpassed.Contains(this))
				return true; // Loop caught
			else {
				recursiveSearchSurpassed.Add(this);
				return false;
			}
		}
		internal void EndRecursiveSearchLoop() {
			// Only the call that opened the state closes it; an inner re-entry that returned early
			// leaves clearing to that outer call.
			if (startRecursiveSearchNode == this) {
				recursiveSearchSurpassed = null;
				startRecursiveSearchNode = null;
			}
		}
		internal void StopRecursiveSearchLoop() {
			recursiveSearchSurpassed = null;
			startRecursiveSearchNode = null;
		}
		
		protected virtual Size GetSize() {
			// Any expandable side gives Wide; otherwise a node missing inputs or outputs is Small,
			// else Normal.
			if (sizableInputs || sizableOutputs) return Size.Wide;
			if (Inputs.Count == 0 || Outputs.Count == 0) return Size.Small;
			return Size.Normal;
		}
		
		protected void AllowInputExpansion (int max, string labelName, ConnectionKind type) {
			// The maximum counts from the fixed inputs recorded by InitBox, so this must be called
			// after InitBox; with none fixed and max 9999, up to 9999 extra inputs.
			maxInputs = minInputs + max;
			extraInputName = labelName;
			extraInputType = type;
			sizableInputs = true;
			ResizeLines();
		}
		protected void AllowOutputExpansion (int max, string labelName, ConnectionKind type, bool linkWithInputs = false) {
			maxOutputs = minOutputs + max;
			extraOutputName = labelName;
			extraOutputType = type;
			sizableOutputs = true;
			this.linkWithInputs = linkWithInputs;
			ResizeLines();
		}
		
		public virtual NodeInput AddInput () {
			if (sizableInputs && Inputs.Count < maxInputs) {
				// Extra slots are numbered from zero after the fixed ones, e.g. with one fixed
				// input and label Value the first added is 'Value 0', then 'Value 1'.
				NodeInput resultSlot = CreateInput(extraInputName+" "+(Inputs.Count-minInputs), extraInputType);
				ResizeLines();
				if (linkWithInputs) AddOutput();
				return resultSlot;
			}
			return null;
		}
		public virtual void RemoveInput () {
			if (!sizableInputs) return;
			if (Inputs.Count > minInputs) {
				int last = Inputs.Count-1;
				DeleteInput(Inputs[last]);
				Inputs.RemoveAt(last);
				ResizeLines();
				if (linkWithInputs) RemoveOutput();
			}
		}
		protected virtual NodeOutput AddOutput () {
			// Without AllowOutputExpansion maxOutputs equals minOutputs, so this adds nothing.
			if (Outputs.Count < maxOutputs) {
				NodeOutput resultSlot = CreateOutput(extraOutputName+" "+(Outputs.Count-minOutputs), extraOutputType);
				ResizeLines();
				return resultSlot;
			}
			return null;
		}
		protected virtual void RemoveOutput () {
			if (Outputs.Count > minOutputs) {
				int last = Outputs.Count-1;
				DeleteOutput(Outputs[last]);
				Outputs.RemoveAt(last);
				ResizeLines();
			}
		}
		
		protected virtual void DrawInputs () {
			if (linkWithInputs) {
				// With linked expansion, blank rows pad the input column by the surplus of fixed
				// outputs, e.g. minInputs 1 and minOutputs 3 give two blank rows, so each extra
				// input lines up with its paired extra output.
				for (int i = minInputs; i < minOutputs; i++) {
					GUILayout.BeginHorizontal();
					GUILayout.Label("");
					GUILayout.EndHorizontal();
				}
			}
			foreach (var input in Inputs) {
				GUILayout.BeginHorizontal();
				input.DisplayLayout();
				
				var editorKind = ConnectionEditorKind.None;
				// An inline editor appears only on unconnected inputs; a connected input takes its
				// value from upstream instead.
				if (input.connection == null)
					editorKind = ConnectionType.GetEditorFor(input.type);
				switch (editorKind) {
				case ConnectionEditorKind.Text:
					input.text = GUILayout.TextField(input.text);
					break;
				case ConnectionEditorKind.Toggle:
					// Bool values are stored as the text "1" or "0", which EvaluateBool accepts.
					input.text = GUILayout.Toggle(input.text.Equals("1"), "") ? "1" : "0";
					break;
				default:
					GUILayout.Label("");
					break;
				}
				GUILayout.EndHorizontal();
			}
			DrawExtraInputControls();
		}
		
		protected virtual void DrawExtraInputControls () {
			if (sizableInputs) {
				GUILayout.BeginHorizontal();
				GUILayout.Label("Extra inputs");
				if (GUILayout.Button("+")) AddInput();
				if (GUILayout.Button("-")) RemoveInput();
				GUILayout.EndHorizontal();
			}
			if (sizableOutputs && !linkWithInputs) {
				GUILayout.BeginHorizontal();
				GUILayout.Label("Extra outputs");
				if (GUILayout.Button("+")) AddOutput();
				if (GUILayout.Button("-")) RemoveOutput();
				GUILayout.EndHorizontal();
			}
		}
		
		protected virtual void DrawOutputs () {
			if (linkWithInputs) {
				for (int i = minOutputs; i < minInputs; i++) {
					GUILayout.BeginHorizontal();
					GUILayout.Label("");
					GUILayout.EndHorizontal();
				}
			}
			foreach (var output in Outputs) {
				GUILayout.BeginHorizontal();
				output.DisplayLayout();
				GUILayout.EndHorizontal();
			}
		}
		
		protected internal virtual void NodeGUI () {
			GUILayout.BeginHorizontal();
			
			GUILayout.BeginVertical();
			DrawInputs();
			GUILayout.EndVertical();
			
			GUILayout.BeginVertical();
			DrawOutputs();
			GUILayout.EndVertical();

			GUILayout.EndHorizontal();
		}
		
		public int GID {
			get { return _GID; }
			set { _GID = value; }
		}
		public static void ResetGID(int GID) {
			_lastGID = GID;
		}
		
		/// <summary>
		/// Resets the rect to 100 by 40 at pos, then ResizeLines sets the real size; the slot
		/// counts at this moment become both minimum and maximum, so slots must be created before
		/// this call.
		/// </summary>
		protected void InitBox(string title, Vector2 pos, int extraLines = 0) {
			rect = new Rect(pos.x, pos.y, 100, 40);
			name = title;
			this.extraLines = extraLines;
			ResizeLines();
			minInputs = Inputs.Count;
			minOutputs = Outputs.Count;
			maxInputs = minInputs;
			maxOutputs = minOutputs;
			
			// Identifiers come from the shared counter, e.g. after ResetGID(10) the next new node
			// gets 11.
			if (_GID < 0) {
				_lastGID++;
				_GID = _lastGID;
			}
		}
		
		protected virtual int CountLines () {
			// Rows are the longer slot column plus reserved extra lines, plus one for each +/-
			// control row DrawExtraInputControls shows.
			int bigger = Mathf.Max(Inputs.Count, Outputs.Count)+extraLines;
			if (sizableInputs) bigger++;
			if (sizableOutputs && !linkWithInputs) bigger++;
			return bigger;
		}
		protected void ResizeLines () {
			int width = 0;
			switch (GetSize()) {
			case Size.Normal: width = 150; break;
			case Size.Wide: width = 250; break;
			case Size.Small: width = 80; break;
			}
			int bigger = CountLines();
			// Example: a Normal node with two inputs and one output gets 150 by 40+2*15 = 70;
			// adding input expansion makes it Wide with three rows, 250 by 85.
			rect = new Rect(rect.x, rect.y, width, 40 + bigger*15);
		}
		
		public NodeInput FindInput(string name) {
			var res = Inputs.Where(c => c.name.Equals(name)).ToList();
			if (res.Count > 0) return res[0];
			// Try loading input
			if (sizableInputs && name.Contains(extraInputName)) {
				NodeInput added;
				while ((added = AddInput()) != null) {
					if (added.name.Equals(name)) return added;
				}
			}
			return null;
		}
		public NodeOutput FindOutput(string name) {
			var res = Outputs.Where(c => c.name.Equals(name)).ToList();
			if (res.Count > 0) return res[0];
			// Try loading output
			if (sizableOutputs && name.Contains(extraOutputName)) {
				NodeOutput added;
				while ((added = AddOutput()) != null) {
					if (added.name.Equals(name)) return added;
				}
			}
			return null;
		}
		
		protected void SaveLine (int tabs, StringBuilder sb, string s) {
			for (int i = 1; i <= tabs; i++) sb.Append('\t');
			// Lines are written with single quotes and then every ' is swapped for ". Values are
			// escaped before, so the swap leaves them as they are.
			sb.AppendLine(s.Replace("'", "\""));
		}
		public void SaveToString (StringBuilder sb, int tabs) {
			int rx = (int)rect.x, ry = (int)rect.y;
			string rgid = GID.ToString();
			
			string type = GetID;
			// The type name loses its last four characters, e.g. RandomItemNode is written as
			// RandomItem.
			type = type.Substring(0, type.Length-4);
			SaveLine(tabs, sb, "<node name='"+type+"' id='"+rgid+"'  x='"+rx+"' y='"+ry+"'>");
				foreach (var input in Inputs) {
					string exValue;
					if (input.connection != null) {
						// A connected input is saved as the upstream node's GID and output name;
						// otherwise a non-empty text value is saved escaped, else only the name.
						exValue = "connection='"+input.connection.body.GID+"' slot='"+input.connection.name+"'";
					} else if (!string.IsNullOrEmpty(input.text)) {
						exValue = "value='"+System.Security.SecurityElement.Escape(input.text)+"'";
					} else {
						exValue = "";
					}
					SaveLine(tabs+1, sb, "<input name='"+input.name+"' "+exValue+" />");
				}
				foreach (var output in Outputs) {
					if (!string.IsNullOrEmpty(output.text)) {
						SaveLine(tabs+1, sb, "<output name='"+output.name+"' value='"+System.Security.SecurityElement.Escape(output.text)+"' />");
					}
				}
			SaveLine(tabs, sb, "</node>");
		}
		
		public virtual void BeforeRun(NodeScript.Context context) {
		}
		public virtual void AfterRun(NodeScript.Context context) {
		}
		/// <summary>
		/// Run/Interpret the node. Typically called by the interpreter.
		/// </summary>
		/// <returns>Next node.</returns>
		public virtual Node Run(NodeScript.Context context) {
			RaiseError("Implementation missing!");
			return null;
		}
		
		public void RaiseError (string msg) {
			Debug.LogError(GetID+": "+msg);
		}
		
		/// <summary>
		/// Unconnected inputs yield their own text; connected ones pull the value by calling
		/// EvaluateOutput on the node that owns the feeding output.
		/// </summary>
		public string EvaluateInput (NodeInput input) {
			if (input.connection == null)
				return input.text;
			else
				return input.connection.body.EvaluateOutput(input.connection);
		}
		
		/// <summary>
		/// Evaluate and parse an integer number.
		/// </summary>
		/// <returns>The number.</returns>
		public int EvaluateNumber (NodeInput input) {
			string eval = EvaluateInput(input);
			int result;
			// On failure the error is logged and TryParse leaves result at 0, so e.g. "abc"
			// evaluates to 0.
			if (!int.TryParse(eval, out result))
				RaiseError("Input '"+input.name+"' of "+GetID+" is not a number.");
			return result;
		}
		/// <summary>
		/// Evaluate and parse a boolean.
		/// </summary>
		/// <returns><c>true</c>, if bool was evaluated, <c>false</c> otherwise.</returns>
		public bool EvaluateBool (NodeInput input) {
			string eval = EvaluateInput(input);
			// Words are matched case-insensitively, e.g. "Yes" is true and "FALSE" is false; any
			// other text logs an error and yields false.
			if (eval.Equals("1") || eval.ToLower().Equals("true") || eval.ToLower().Equals("yes"))
				return true;
			else if (eval.Equals("0") || eval.ToLower().Equals("false") || eval.ToLower().Equals("no"))
				return false;
			RaiseError("Input '"+input.name+"' of "+GetID+" is not a bool.");
			return false;
		}
		
		public Node EvaluateLink (NodeOutput output) {
			if (output == null || output.connections.Count == 0) {
				RaiseError((output == null ? "Output" : output.name)+" not assigned in "+GetID);
				return null;
			}
			return output.connections[0].body;
		}
		
		/// <summary>
		/// Evaluate an output to a string.
		/// </summary>
		public virtual string EvaluateOutput (NodeOutput output) {
			RaiseError("Output evaluation missing!");
			return "???";
		}
		
		public virtual void EvaluateCollection (List<string> values) {
		}
		
		public virtual ConnectionKind GetCollectionKind () {
			// The kind is taken from the first connected Collection input's upstream node,
			// recursively; without one the answer is Object.
			foreach (var input in Inputs) {
				if (input.type == ConnectionKind.Collection && input.connection != null) {
					return input.connection.body.GetCollectionKind();
				}
			}
			return ConnectionKind.Object;
		}
	}
}
