/*
 * Holds a graph of Node objects, reads and writes it as XML, and runs it as a set of Context
 * execution paths. Start puts one context on the StartNode and sets its Arg outputs, and
 * RaiseEvent adds contexts at event flows. Each Run call advances every live context by one step,
 * and the script stops running once no context remains. All contexts share the owner's contexts
 * list, so a node can start a new path through CreateThread during a step. End then reads the
 * ExitNode's non-flow inputs as the script's results.
 */
using Lunar.Database.Core;
using Lunar.Script.Editor;
using Lunar.Script.Runtime;
using Lunar.XML;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Script.Runtime
{
    public class NodeScript
    {
        public class Variable
        {
            string currentValue;
        }

        /// <summary>
        /// One execution path through the graph. It tracks the current node, the node it came from,
        /// the time spent on the node, and a stack of loop counters.
        /// </summary>
        public class Context
        {
            /// <summary>
            /// Upper bound on the owner's total number of contexts, counting the one that asks for
            /// a new thread.
            /// </summary>
            public const int MaxThreads = 16;
            /// <summary>
            /// One level of the loop stack. CreateCounter compares startNode with the current node
            /// to tell a loop node's repeat visit apart from a new entry.
            /// </summary>
            public class Counter
            {
                public int index;
                public int total;
                public List<string> items;
             
                public Node startNode;
                public Node endNode;

                public Counter(Node startNode, Node endNode)
                {
                    this.startNode = startNode;
                    this.endNode = endNode;
                }
            }

            List<Variable> variables = new List<Variable>();
            /// <summary>
            /// The innermost loop's counter is on top. _currentCounter mirrors the top, or is null
            /// when the stack is empty.
            /// </summary>
            protected Stack<Counter> counters = new Stack<Counter>();
            Node previousNode = null;
            Node currentNode = null;

            /// <summary>
            /// Both stamps come from Time.realtimeSinceStartup, so elapsed times are real time
            /// since creation and since entering the current node, unaffected by time scale.
            /// </summary>
            float _startTime;
            float _nodeTime;

            Counter _currentCounter = null;
            NodeScript owner;

            public Context(NodeScript owner, Node start)
            {
                this.owner = owner;
                _startTime = Time.realtimeSinceStartup;
                // Equal stamps make EllapsedNodeTime start at zero for the start node.
                _nodeTime = _startTime;
                previousNode = null;
                currentNode = start;
            }

            public float EllapsedTotalTime
            {
                get { return Time.realtimeSinceStartup - _startTime; }
            }
            public float EllapsedNodeTime
            {
                get { return Time.realtimeSinceStartup - _nodeTime; }
            }

            public Counter currentCounter
            {
                get { return _currentCounter; }
            }

            /// <summary>
            /// Returns false when the current counter was created by the current node, so a loop
            /// node running again does not add a second counter. Otherwise the new counter becomes
            /// current and is pushed.
            /// </summary>
            public bool CreateCounter(Node endNode)
            {
                // Example: a loop node that calls this on each of its steps gets true the first
                // time and false afterwards, as long as its counter stays current, until
                // DeleteCounter pops it.
                if (currentCounter != null && currentCounter.startNode == currentNode)
                    return false;

                _currentCounter = new Counter(currentNode, endNode);
                counters.Push(_currentCounter);

                return true;
            }

            /// <summary>
            /// Removes the newest counter (the innermost loop's) and reports an error if it was not
            /// started by expectNode. The counter below it becomes current, or null when none remain.
            /// Pop throws if the stack is empty.
            /// </summary>
            public void DeleteCounter(Node expectNode)
            {
                var counter = counters.Pop();

                if (counter.startNode != expectNode)
                {
                    // Reports on the current node, not on expectNode, and the popped counter is
                    // discarded either way.
                    currentNode.RaiseError("Counter mismatch");
                }

                if (counters.Count > 0)
                {
                    _currentCounter = counters.Peek();
                }
                else
                {
                    _currentCounter = null;
                }
            }

            public bool Finished
            {
                get { return currentNode == null; }
            }

            /// <summary>
            /// The new context is appended to the owner's list; NodeScript.Run re-checks the list
            /// count on each iteration, so it reaches the new context in the same pass.
            /// </summary>
            public bool CreateThread(Node startNode)
            {
                if(owner.contexts.Count >= MaxThreads)
                {
                    startNode.RaiseError("Thread limit reached.");
                    return false;
                }

                Context thread = new Context(owner, startNode);
                owner.contexts.Add(thread);
                return true;
            }

            /// <summary>
            /// Performs one step. Returns false when the path ends (no current node, or Run
            /// returned null), which makes NodeScript.Run drop this context. A node that returns
            /// itself keeps running on later steps without another AfterRun or BeforeRun. A
            /// different node gets AfterRun on the old one, a reset node timer, and then BeforeRun
            /// on the new one.
            /// </summary>
            public bool Execute()
            {
                if (currentNode == null) return false;

                if(previousNode == null)
                {
                    currentNode.BeforeRun(this);
                    // The start node stands as its own previous node, so a start node that
                    // returns itself is not begun again.
                    previousNode = currentNode;
                }

                Node nextNode = currentNode.Run(this);

                if (nextNode == null) return false;

                if(currentNode != nextNode)
                {
                    currentNode.AfterRun(this);

                    previousNode = currentNode;
                    currentNode = nextNode;

                    _nodeTime = Time.realtimeSinceStartup;

                    if (currentNode != null)
                        currentNode.BeforeRun(this);
                }

                return true;
            }
        }

        private List<Node> _nodes = new List<Node>();
        /// <summary>
        /// Null until Start or RaiseEvent creates it; Run reads it only while isRunning is true.
        /// </summary>
        private List<Context> contexts;

        public string name;
        public bool isRunning;
        /// <summary>
        /// The game's database, where DatabaseInputNode resolves its Path.
        /// </summary>
        public LunarLibrary Database { get; set; }

        public NodeScript()
        {}
        #region NodeAssing

        public int NodeCount
        {
            get
            {
                return _nodes.Count;
            }
        }

        public IEnumerable<Node> Nodes
        {
            get
            {
                return _nodes;
            }
        }

        /// <summary>
        /// Ignores a node that is already present; otherwise claims it by setting parent, which
        /// RemoveNode clears.
        /// </summary>
        public void AddNode(Node node)
        {
            if (_nodes.Contains(node)) return;
            node.parent = this;
            _nodes.Add(node);
        }

        /// <summary>
        /// Linear search; returns the first node with this GID, or null if there is none.
        /// </summary>
        public Node FindNode(int GID)
        {
            foreach (var node in _nodes)
                if (node.GID == GID) return node;
            return null;
        }

        public bool ContainsNode(Node node)
        {
            return _nodes.Contains(node);
        }

        public void RemoveNode(Node node)
        {
            if (!_nodes.Contains(node)) return;
            node.parent = null;
            _nodes.Remove(node);
        }

        /// <summary>
        /// The most recently added node; throws ArgumentOutOfRangeException when the list is empty.
        /// </summary>
        public Node LastNode
        {
            get { return _nodes[_nodes.Count-1]; }
        }

        #endregion
        #region Checking and passing of node
        /// <summary>
        /// Searches from the newest node backwards, so where nodes overlap the last-added one wins.
        /// A hit on any of a node's knobs also counts as a hit on that node.
        /// </summary>
        public Node NodeAtPosition(Vector2 pos)
        {
            for (int i = _nodes.Count-1; i >= 0; --i)
            {
                Node node = _nodes[i];
                if (NodeEditor.CanvasGUIToScreenRect(node.rect).Contains(pos))
                    return node;

                foreach (var knob in node.nodeKnobs)
                    if (knob.GetScreenKnob().Contains(pos))
                        return node;
            }
            return null;
        }
        #endregion
        #region XmlTask
        /// <summary>
        /// Replaces the graph with the XML content in two passes: the first creates every node, so
        /// that the second can resolve connections to nodes listed later. A null or empty string
        /// leaves an empty graph. Unknown node types, inputs or outputs throw UnityException, while
        /// a connection to a missing node or output slot is skipped.
        /// </summary>
        public void LoadFromString(string data)
        {
            _nodes = new List<Node>();

            if (string.IsNullOrEmpty(data)) return;

            XMLNode xml = XMLReader.ReadFromString(data);

            // add nodes
            foreach (var child in xml.Children)
            {
                if (child.Name.Equals("node"))
                {
                    // Stored names lack the suffix: name="Start" becomes "StartNode", which is
                    // looked up among the class names NodeTypes collected.
                    string nodeName = child.ReadString("name", string.Empty) + "Node";
                    Node node = NodeTypes.CreateNode(nodeName);

                    if (node == null)
                        throw new UnityException("Cannot Load NodeCanvas: Unknown node type found: " + nodeName);
                    
                    int xPos = child.ReadInt("x", 0);
                    int yPos = child.ReadInt("y", 0);
                    // File ids are used only to link nodes within this load; they are replaced
                    // below.
                    int id = child.ReadInt("id", 0);

                    node.Init(new Vector2(xPos, yPos));
                    node.GID = id;
                    AddNode(node);
                }
            }

            // add connections and values
            foreach (var child in xml.Children)
            {
                if (child.Name.Equals("node"))
                {
                    int id = child.ReadInt("id", 0);
                    Node node = FindNode(id);

                    if (node == null) continue;

                    foreach (var cnode in child.Children)
                    {
                        // inputs
                        if (cnode.Name.Equals("input"))
                        {
                            string inputName = cnode.ReadString("name", string.Empty);
                            NodeInput input = node.FindInput(inputName);

                            if (input == null)
                                throw new UnityException("Cannot Load NodeCanvas: Unknown input type '" + inputName + "' found in node " + node.name);

                            // connection
                            if (cnode.GetNode("connection") != null)
                            {
                                int connectionID = cnode.ReadInt("connection", 0);
                                string outputSlotID = cnode.ReadString("slot", string.Empty);

                                Node outputNode = FindNode(connectionID);

                                if (outputNode != null)
                                {
                                    NodeOutput output = outputNode.FindOutput(outputSlotID);

                                    if (output != null)
                                        input.ApplyConnection(output);
                                }
                            }
                            // value
                            else
                            {
                                input.text = cnode.ReadString("value", string.Empty);
                            }
                        }

                        // outputs
                        else if (cnode.Name.Equals("output"))
                        {
                            string outputName = cnode.ReadString("name", string.Empty);
                            NodeOutput output = node.FindOutput(outputName);

                            if (output == null)
                                throw new UnityException("Cannot Load NodeCanvas: Unknown output type '" + outputName + "' found in node " + node.name);

                            output.text = cnode.ReadString("value", string.Empty);
                        }
                    }
                }
            }

            // reassign GIDs
            for (int i = 0; i < _nodes.Count; ++i)
                _nodes[i].GID = i;

            Node.ResetGID(_nodes.Count);
        }

        /// <summary>
        /// Each node writes its own element into the builder inside a &lt;nodes&gt; root, the shape
        /// whose children LoadFromString reads.
        /// </summary>
        public string SaveToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendLine("<nodes>");
            foreach (var node in _nodes)
                node.SaveToString(builder, 1);
            builder.AppendLine("</nodes>");
            return builder.ToString();
        }

        #endregion
        #region proper actions

        /// <summary>
        /// Returns false without starting if no StartNode exists. Argument i goes to the start
        /// node's output named "Arg i": args ["5", "x"] set Arg 0 to 5 and Arg 1 to x. An argument
        /// with no matching output is dropped.
        /// </summary>
        public bool Start(List<string> args)
        {
            Node startNode = _nodes.Find(x => x is StartNode);

            if (startNode == null) return false;

            if(args != null)
            {
                for (int i = 0; i < args.Count; i++)
                {
                    NodeOutput output = startNode.FindOutput("Arg " + i);

                    if (output != null)
                        output.text = args[i];
                }
            }

            // A fresh list discards any contexts left from a previous run or from earlier
            // RaiseEvent calls.
            contexts = new List<Context>();
            contexts.Add(new Context(this, startNode));
            isRunning = true;

            return true;
        }

        /// <summary>
        /// Evaluates the first ExitNode's inputs in order, skipping the Flow input.
        /// Returns null when there is no exit node.
        /// </summary>
        public List<string> End()
        {
            Node exitNode = _nodes.Find(x => x is ExitNode);

            if (exitNode == null) return null;

            List<string> outputs = new List<string>();

            foreach (var input in exitNode.Inputs)
            {
                if (input.type == ConnectionKind.Flow) continue;

                outputs.Add(exitNode.EvaluateInput(input));
            }

            return outputs;
        }

        /// <summary>
        /// Advances each live context by one step and returns whether any context remains; call it
        /// repeatedly until it returns false.
        /// </summary>
        public bool Run()
        {
            if (!isRunning) return false;

            int i = 0;
            while (i < contexts.Count)
            {
                Context c = contexts[i];

                // On removal i stays put, because the next context shifts into slot i. Contexts
                // appended during a step are reached in the same pass.
                if(c.Execute() == false)
                    contexts.RemoveAt(i);
                else
                    ++i;
            }

            if (contexts.Count <= 0)
            {
                isRunning = false;
            }

            return isRunning;
        }

        /// <summary>
        /// Raises a game event (a member of an enum marked [Event]): every EventNode of that enum
        /// starts a new context at the flow of the member, and every WaitEventNode whose Channel is
        /// the member's number releases the contexts waiting on it.
        /// </summary>
        public void RaiseEvent(Enum evt)
        {
            // Events may arrive before Start, so the list is created on demand; a later Start
            // replaces it.
            if (contexts == null) contexts = new List<Context>();
            foreach (var node in _nodes)
            {
                // Each WaitEventNode is released by number alone, so members of different enums
                // with the same value reach the same channel.
                if (node is WaitEventNode) ((WaitEventNode)node).Release(Convert.ToInt32(evt));
                Node flow = node is EventNode ? ((EventNode)node).FindFlow(evt) : null;
                if (flow == null) continue;
                contexts.Add(new Context(this, flow));
                isRunning = true;
            }
        }
        #endregion
    }
}
