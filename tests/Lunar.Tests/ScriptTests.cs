/*
 * Tests for the node-script runtime. Each test builds a graph with Add and Link, drives it with
 * Start and repeated Run calls, then reads the Exit node's values from End or counts passes
 * through MarkNode. Other tests evaluate data nodes directly without running a script. The rest
 * cover save and load, the node catalogue, the editor's connection and cycle checks, and hit
 * testing of nodes and knobs. Node Init always follows AddNode, so inputs and outputs exist before
 * Link looks them up by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Lunar.Script.Runtime;
using UnityEngine;
using Xunit;

namespace Lunar.Tests
{
	/// <summary>
	/// A flow node of the test: counts how often the flow passes it, then follows Next (or ends the
	/// thread when Next is not linked).
	/// </summary>
	public class MarkNode : ExecutableNode
	{
		/// <summary>
		/// Only ever incremented, so it adds up over every run of the same script; the probability
		/// test relies on this to total 400 runs.
		/// </summary>
		public int hits;

		/// <summary>
		/// The output that Run follows, Outputs[0] ("Next"), is not created here; the base Init
		/// supplies it.
		/// </summary>
		public override void Init(Vector2 pos)
		{
			base.Init(pos);
			CreateInput("Previous", ConnectionKind.Flow);
			InitBox("Mark", pos);
		}

		/// <summary>
		/// The hit counts before the link check, so an unlinked Mark, like the yes/no ends of the
		/// condition test, still records its pass and then ends the thread.
		/// </summary>
		public override Node Run(NodeScript.Context context)
		{
			hits++;
			return Outputs[0].connections.Count > 0 ? base.Run(context) : null;
		}
	}

	public class ScriptTests
	{
		/// <summary>
		/// AddNode comes before Init; the position sets the node's rect, which the hit-test test
		/// relies on.
		/// </summary>
		internal static T Add<T>(NodeScript script, T node, float x = 0, float y = 0) where T : Node
		{
			script.AddNode(node);
			node.Init(new Vector2(x, y));
			return node;
		}

		/// <summary>
		/// The connection is made on the input side from an output found by name; the names are the
		/// ones each node creates in Init, such as "Next", "Previous", "Repeat" or "Output 0".
		/// </summary>
		internal static void Link(Node from, string output, Node to, string input)
		{
			to.FindInput(input).ApplyConnection(from.FindOutput(output));
		}

		/// <summary>
		/// Start, then Run until it returns false; the number of true ticks.
		/// </summary>
		static int RunAll(NodeScript script, params string[] args)
		{
			// Start must accept the arguments; the 10000-tick bound turns a script that never
			// finishes into a failed assertion instead of a hung test.
			Assert.True(script.Start(args.ToList()));
			int ticks = 0;
			while (script.Run())
				Assert.True(++ticks < 10000);
			return ticks;
		}

		/// <summary>
		/// What the engine reports through Debug.LogError while action runs.
		/// </summary>
		internal static string Errors(Action action)
		{
			// The previous error writer is put back in finally, so a throwing action still leaves
			// Console.Error as it was.
			var old = Console.Error;
			var writer = new StringWriter();
			Console.SetError(writer);
			try { action(); }
			finally { Console.SetError(old); }
			return writer.ToString();
		}

		/// <summary>
		/// Start, a Repeat of count passes through body (a flow node), Exit with the last Index.
		/// </summary>
		static NodeScript RepeatScript(int count, Node body)
		{
			// ContinueNode after the body hands flow back to the Repeat for its next pass; after
			// the last pass, Break leads to Exit. Index is linked as data, so Exit reads it when
			// it runs.
			var s = new NodeScript();
			var start = Add(s, new StartNode());
			var repeat = Add(s, new RepeatNode());
			Add(s, body);
			var cont = Add(s, new ContinueNode());
			var exit = Add(s, new ExitNode());
			Link(start, "Next", repeat, "Previous");
			// An unlinked input holds a literal value in its text.
			repeat.FindInput("Count").text = count.ToString();
			Link(repeat, "Repeat", body, "Previous");
			Link(body, "Next", cont, "Previous");
			Link(repeat, "Break", exit, "Previous");
			Link(repeat, "Index", exit, "Output 0");
			return s;
		}

		[Fact]
		public void RepeatRunsItsBodyCountTimesAndExitGetsTheLastIndex()
		{
			var body = new MarkNode();
			var s = RepeatScript(3, body);
			string errors = Errors(() => RunAll(s));
			Assert.Equal("", errors);
			Assert.Equal(3, body.hits);
			// With a count of 3 the indices are 0, 1 and 2, so Exit sees the last one, 2.
			Assert.Equal(new List<string> { "2" }, s.End());
		}

		[Fact]
		public void NestedRepeatsRunEveryInnerPassOfEveryOuterPass()
		{
			var s = new NodeScript();
			var start = Add(s, new StartNode());
			var outer = Add(s, new RepeatNode());
			var inner = Add(s, new RepeatNode());
			var body = Add(s, new MarkNode());
			var innerCont = Add(s, new ContinueNode());
			var outerCont = Add(s, new ContinueNode());
			var exit = Add(s, new ExitNode());
			Link(start, "Next", outer, "Previous");
			outer.FindInput("Count").text = "3";
			inner.FindInput("Count").text = "2";
			Link(outer, "Repeat", inner, "Previous");
			Link(inner, "Repeat", body, "Previous");
			Link(body, "Next", innerCont, "Previous");
			// The inner loop's Break continues the outer loop, so the body runs 3 × 2 = 6 times,
			// and Exit reads outer index 2 and inner index 1.
			Link(inner, "Break", outerCont, "Previous");
			Link(outer, "Break", exit, "Previous");
			Link(outer, "Index", exit, "Output 0");
			Link(inner, "Index", exit, "Output 1");

			Assert.Equal("", Errors(() => RunAll(s)));
			Assert.Equal(6, body.hits);
			Assert.Equal(new List<string> { "2", "1" }, s.End());
		}

		[Fact]
		public void SplitRunsEveryBranchAndJoinPassesEachOn()
		{
			var s = new NodeScript();
			var start = Add(s, new StartNode());
			var split = Add(s, new SplitNode());
			var join = Add(s, new JoinNode());
			var after = Add(s, new MarkNode());
			Link(start, "Next", split, "Previous");
			// Each of the three Split branches enters Join on its own flow input, and Join passes
			// every arrival on, so the node after it is hit 3 times.
			Link(split, "Flow 0", join, "Flow 0");
			Link(split, "Flow 1", join, "Flow 1");
			Link(split, "Flow 2", join, "Flow 2");
			Link(join, "Next", after, "Previous");
			RunAll(s);
			Assert.Equal(3, after.hits);
		}

		[Fact]
		public void ConditionFollowsTheBranchOfItsValue()
		{
			foreach (var (a, b) in new[] { (5, 3), (3, 5) })
			{
				var s = new NodeScript();
				var start = Add(s, new StartNode());
				var cond = Add(s, new ConditionNode());
				var greater = Add(s, new GreaterThanNode());
				var yes = Add(s, new MarkNode());
				var no = Add(s, new MarkNode());
				greater.FindInput("A").text = a.ToString();
				greater.FindInput("B").text = b.ToString();
				Link(start, "Next", cond, "Previous");
				// GreaterThan is a data node: Condition reads its Result when it runs, with no
				// flow link to it. (5, 3) takes True and (3, 5) takes False.
				Link(greater, "Result", cond, "Condition");
				Link(cond, "True", yes, "Previous");
				Link(cond, "False", no, "Previous");
				RunAll(s);
				Assert.Equal(a > b ? 1 : 0, yes.hits);
				Assert.Equal(a > b ? 0 : 1, no.hits);
			}
		}

		[Fact]
		public void ProbabilityPicksOutcomesInProportionToTheirPercents()
		{
			var s = new NodeScript();
			var start = Add(s, new StartNode());
			var prob = Add(s, new ProbabilityNode());
			var rare = Add(s, new MarkNode());
			var often = Add(s, new MarkNode());
			Link(start, "Next", prob, "Previous");
			// Each added input is one outcome's percent, and the outcomes appear as outputs named
			// "Outcome 0", "Outcome 1" in the order the inputs were added.
			prob.AddInput().text = "30";
			prob.AddInput().text = "70";
			Link(prob, "Outcome 0", rare, "Previous");
			Link(prob, "Outcome 1", often, "Previous");
			const int runs = 400;
			for (int i = 0; i < runs; i++)
				RunAll(s);
			Assert.Equal(runs, rare.hits + often.hits);
			// 120 expected; the bounds are more than six standard deviations away.
			Assert.InRange(rare.hits, 60, 180);
		}

		[Fact]
		public void DelayHoldsTheFlowForItsSecondsOfRealTime()
		{
			var s = new NodeScript();
			var start = Add(s, new StartNode());
			var delay = Add(s, new DelayNode());
			var after = Add(s, new MarkNode());
			Link(start, "Next", delay, "Previous");
			Link(delay, "Next", after, "Previous");
			delay.FindInput("Value").text = "1";
			var watch = Stopwatch.StartNew();
			// Start accepts null instead of an argument list.
			Assert.True(s.Start(null));
			while (s.Run())
			{
				// Until 0.9 s have passed, the node after the delay must not have run; polling
				// every 20 ms keeps the loop from spinning. The 3 s upper bound leaves slack for
				// slow machines.
				if (watch.Elapsed.TotalSeconds < 0.9) Assert.Equal(0, after.hits);
				System.Threading.Thread.Sleep(20);
			}
			Assert.Equal(1, after.hits);
			Assert.InRange(watch.Elapsed.TotalSeconds, 1.0, 3.0);
		}

		[Fact]
		public void DataNodesEvaluateTheirInputsWithoutRunning()
		{
			// Node.Create builds a node from its class name: 2 + 3 + 4 gives "9".
			var sum = Node.Create("SumNumberNode", Vector2.zero);
			foreach (var v in new[] { 2, 3, 4 })
				sum.AddInput().text = v.ToString();
			Assert.Equal("9", sum.EvaluateOutput(sum.Outputs[0]));

			var xor = new BoolXorNode();
			xor.Init(Vector2.zero);
			var less = new LessThanNode();
			less.Init(Vector2.zero);
			less.FindInput("A").text = "2";
			less.FindInput("B").text = "3";
			xor.FindInput("A").ApplyConnection(less.Outputs[0]);
			// A is linked to 2 < 3, which is true; for the result to be "1", the text "no" must
			// count as false.
			xor.FindInput("B").text = "no";
			Assert.Equal("1", xor.EvaluateOutput(xor.Outputs[0]));

			var strings = new StringCollectionNode();
			strings.Init(Vector2.zero);
			foreach (var v in new[] { "1", "1", "2" })
				strings.AddInput().text = v;
			var numbers = new NumberCollectionNode();
			numbers.Init(Vector2.zero);
			foreach (var v in new[] { "2", "3" })
				numbers.AddInput().text = v;
			var union = new CollectionUnionNode();
			union.Init(Vector2.zero);
			union.AddInput().ApplyConnection(strings.Outputs[0]);
			union.AddInput().ApplyConnection(numbers.Outputs[0]);
			var items = new List<string>();
			// The union keeps the first of each equal value in input order: strings 1, 1, 2 and
			// numbers 2, 3 give 1, 2, 3.
			union.EvaluateCollection(items);
			Assert.Equal(new[] { "1", "2", "3" }, items);

			// Linking a collection retypes CollectionAdd's Value to the collection's item kind.
			var add = new CollectionAddNode();
			add.Init(Vector2.zero);
			add.FindInput("Collection").ApplyConnection(numbers.Outputs[0]);
			add.FindInput("Value").text = "5";
			Assert.Equal(ConnectionKind.Number, add.FindInput("Value").type);
			items.Clear();
			add.EvaluateCollection(items);
			Assert.Equal(new[] { "2", "3", "5" }, items);
		}

		[Fact]
		public void AnInputThatIsNotANumberIsReportedAndCountsAsZero()
		{
			var node = new AddNumberNode();
			node.Init(Vector2.zero);
			node.FindInput("A").text = "x";
			node.FindInput("B").text = "4";
			string result = null;
			// "x" is not a number, so it counts as 0 and 0 + 4 gives "4"; the logged error names
			// input A.
			string errors = Errors(() => result = node.EvaluateOutput(node.Outputs[0]));
			Assert.Equal("4", result);
			Assert.Contains("Input 'A'", errors);
		}

		[Fact]
		public void GaussianRandomScalesTheWholeDrawToTheRange()
		{
			var node = new GaussianRandomNumberNode();
			node.Init(Vector2.zero);
			node.FindInput("Min").text = "0";
			node.FindInput("Max").text = "100";
			node.FindInput("Mean").text = "0";
			node.FindInput("Sigma").text = "1";
			// Mean 0 with sigma 1 on the range 0 to 100: if the draw were only clamped to the
			// range, every result would be 0 or 100. At least one of the 20 must fall between.
			var draws = Enumerable.Range(0, 20).Select(i => int.Parse(node.EvaluateOutput(node.Outputs[0]))).ToList();
			Assert.Contains(draws, d => d % 100 != 0);
		}

		static NodeScript BuiltScript()
		{
			var s = new NodeScript();
			var builder = new NodeBuilder(s);
			// Each Concat call links the new node after the one before it. The two const nodes
			// hold the values "hi" and 7, which reach Exit as its outputs.
			builder.ConcatNode(new StartNode());
			builder.ConcatNode(new ExitNode());
			builder.ConcatInput(new ConstStringNode(), "hi");
			builder.ConcatInput(new ConstNumberNode(), 7);
			return s;
		}

		[Fact]
		public void NodeBuilderChainsNodesIntoAScriptThatRuns()
		{
			var s = BuiltScript();
			Assert.Equal(4, s.NodeCount);
			var exit = s.Nodes.OfType<ExitNode>().Single();
			Assert.Same(s.Nodes.OfType<StartNode>().Single(), exit.Inputs[0].connection.body);
			RunAll(s, "x");
			Assert.Equal(new List<string> { "hi", "7" }, s.End());
		}

		/// <summary>
		/// Node types, links (by node index and output name) and values, in list order.
		/// </summary>
		static string Describe(NodeScript s)
		{
			// Links are written as list index and output name, so two distinct scripts with the
			// same shape describe identically. An unlinked input shows "=" with its text, and a
			// linked one shows "<-" with its source.
			var nodes = s.Nodes.ToList();
			return string.Join("\n", nodes.Select(n => n.GetID + ": "
				+ string.Join(", ", n.Inputs.Select(i => i.name + (i.connection == null ? "=" + i.text
					: "<-" + nodes.IndexOf(i.connection.body) + "." + i.connection.name)))
				+ " | " + string.Join(", ", n.Outputs.Select(o => o.name + "=" + o.text))));
		}

		[Fact]
		public void ASavedScriptLoadsBackWithTheSameNodesLinksAndResult()
		{
			var delay = new DelayNode();
			var s = RepeatScript(4, delay);
			// A delay of 0 keeps the loop from waiting on real time.
			delay.FindInput("Value").text = "0";
			var exit = s.Nodes.OfType<ExitNode>().Single();
			var start = s.Nodes.OfType<StartNode>().Single();
			Link(start, "Arg 0", exit, "Output 1");
			var text = Add(s, new ConstStringNode(), 40, 300);
			// Values containing &, ' and < check that text survives the save and load unchanged.
			text.SetValue("Tom & Jerry's");
			Link(text, "Value", exit, "Output 3");
			exit.FindInput("Output 2").text = "<z>";
			// Split's Flow 1 goes to a node earlier in the list than Flow 0's, so it loads first.
			var split = Add(s, new SplitNode());
			Link(start, "Next", split, "Previous");
			Link(split, "Flow 0", Add(s, new ExitNode()), "Previous");
			Link(split, "Flow 1", s.Nodes.OfType<RepeatNode>().Single(), "Previous");

			var loaded = new NodeScript();
			loaded.LoadFromString(s.SaveToString());
			Assert.Equal(Describe(s), Describe(loaded));
			// After loading, each node's GID equals its position in the list, starting at 0.
			Assert.Equal(Enumerable.Range(0, loaded.NodeCount), loaded.Nodes.Select(n => n.GID));
			Assert.Equal(s.Nodes.Select(n => n.rect.y), loaded.Nodes.Select(n => n.rect.y));

			RunAll(s, "a");
			RunAll(loaded, "a");
			// With a count of 4, the last index is "3". Output 1 carries Start's "Arg 0", which is
			// the run argument "a".
			Assert.Equal(new List<string> { "3", "a", "<z>", "Tom & Jerry's" }, loaded.End());
			Assert.Equal(s.End(), loaded.End());
		}

		[Fact]
		public void TheCatalogueHoldsEveryNodeClassAndRefusesUnknownIds()
		{
			// MarkNode lives in the test assembly, so it is not counted against the catalogue of
			// the Node assembly.
			var declared = typeof(Node).Assembly.GetTypes()
				.Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(Node))).ToList();
			Assert.Equal(declared.Count, NodeTypes.nodes.Count);
			foreach (var type in declared)
			{
				Assert.Equal(type.GetCustomAttribute<NodeAttribute>().contextText, NodeTypes.nodes[type.Name].path);
				var node = Node.Create(type.Name, new Vector2(5, 6));
				Assert.IsType(type, node);
			}
			// The two lookups treat an unknown id differently: CreateNode returns null, while
			// Node.Create throws an exception that names the id.
			Assert.Null(NodeTypes.CreateNode("NoSuchNode"));
			var e = Assert.Throws<UnityException>(() => Node.Create("NoSuchNode", Vector2.zero));
			Assert.Contains("NoSuchNode", e.Message);
		}

		[Fact]
		public void EditorChecksConnectionsAndCycles()
		{
			// The check depends on argument order: the same two kinds pass one way round and fail
			// the other.
			Assert.True(ConnectionType.IsCompatible(ConnectionKind.String, ConnectionKind.Number));
			Assert.False(ConnectionType.IsCompatible(ConnectionKind.Number, ConnectionKind.String));

			var s = new NodeScript();
			var start = Add(s, new StartNode());
			var delay = Add(s, new DelayNode());
			var exit = Add(s, new ExitNode());
			Link(start, "Next", delay, "Previous");
			Link(delay, "Next", exit, "Previous");
			// isChildOf follows flow links downstream: Exit is reached from Start through Delay,
			// but Start is not reached from Exit.
			Assert.True(exit.isChildOf(start));
			Assert.False(start.isChildOf(exit));

			// Join and Mark feed each other.
			var join = Add(s, new JoinNode());
			var mark = Add(s, new MarkNode());
			Link(start, "Next", join, "Flow 0");
			Link(mark, "Next", join, "Flow 1");
			Link(join, "Next", mark, "Previous");
			Assert.True(mark.isChildOf(start));

			// Unlinking one side of the cycle breaks it on both ends.
			mark.Inputs.Single(i => i.name == "Previous").RemoveConnection();
			Assert.Empty(join.Outputs[0].connections);
		}

		[Fact]
		public void HitTestsFindNodesAndKnobsWhereTheyAreLaidOut()
		{
			var s = new NodeScript();
			var add = Add(s, new AddNumberNode(), 100, 50);
			var cover = Add(s, new ConstNumberNode(), 120, 60);
			Vector2 Centre(Rect r) => new Vector2(r.x + r.width / 2, r.y + r.height / 2);

			// Input knobs lie left of the node's rect, yet a point on a knob still hits the node.
			foreach (var input in add.Inputs)
			{
				Rect knob = input.GetScreenKnob();
				Assert.True(knob.x + knob.width <= add.rect.x);
				Assert.Same(input, add.GetInputAtPos(Centre(knob)));
				Assert.Same(add, s.NodeAtPosition(Centre(knob)));
			}
			Rect result = add.Outputs[0].GetScreenKnob();
			Assert.True(result.x >= add.rect.x + add.rect.width);
			Assert.Same(add.Outputs[0], add.GetOutputAtPos(Centre(result)));
			Assert.Null(add.GetInputAtPos(Centre(result)));

			// Where nodes overlap, the one added last is on top.
			Assert.Same(cover, s.NodeAtPosition(new Vector2(130, 70)));
			Assert.Same(add, s.NodeAtPosition(new Vector2(105, 55)));
			Assert.Null(s.NodeAtPosition(new Vector2(90, 40)));
		}
	}
}
