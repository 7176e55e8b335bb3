/*
 * Tests node scripts across several node families: collections, coordinates and shape generators,
 * a timer that repeats a flow, events raised into a script, and lookups in the script's database.
 * Values pass between nodes as text, so every check compares strings. The helpers fill inputs by
 * name, wire a Start to Exit script whose Exit outputs read chosen node outputs, and run a started
 * script until Run returns false, returning the output texts from End. Add and Link come from
 * ScriptTests through the static import.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Lunar.Database.Core;
using Lunar.Script.Runtime;
using UnityEngine;
using Xunit;
using static Lunar.Tests.ScriptTests;

namespace Lunar.Tests
{
	/// <summary>
	/// The events of a game, as a game declares them for EventNode.
	/// </summary>
	[Event("Door")]
	public enum DoorEvent { Open, Close, Knock }

	public class NodesTests
	{
		static void Set(Node node, params string[] inputsAndTexts)
		{
			// Arguments come in pairs: an input name, then the text to put in it.
			for (int i = 0; i < inputsAndTexts.Length; i += 2)
				node.FindInput(inputsAndTexts[i]).text = inputsAndTexts[i + 1];
		}

		/// <summary>
		/// A script of Start → Exit whose Exit outputs read the given node outputs, in order.
		/// </summary>
		static NodeScript Reading(NodeScript s, params (Node node, string output)[] outputs)
		{
			var start = Add(s, new StartNode());
			var exit = Add(s, new ExitNode());
			// Start's flow goes straight to Exit, so running the script just evaluates the values
			// linked to Exit's outputs.
			Link(start, "Next", exit, "Previous");
			for (int i = 0; i < outputs.Length; i++)
				Link(outputs[i].node, outputs[i].output, exit, "Output " + i);
			return s;
		}

		static List<string> RunToEnd(NodeScript s)
		{
			// The tick cap makes a script that never stops fail instead of hanging the test run.
			Assert.True(s.Start(null));
			for (int ticks = 0; s.Run(); ticks++)
				Assert.True(ticks < 10000);
			return s.End();
		}

		[Fact]
		public void CollectionNodesGiveFirstLastSizeAndRandomItems()
		{
			var s = new NodeScript();
			var items = Add(s, new NumberCollectionNode());
			var values = new[] { "4", "9", "2" };
			foreach (var v in values)
				items.AddInput().text = v;
			var first = Add(s, new CollectionFirstNode());
			var last = Add(s, new CollectionLastNode());
			var size = Add(s, new CollectionSizeNode());
			var random = Add(s, new RandomItemNode());
			foreach (Node n in new Node[] { first, last, size, random })
				Link(items, "Collection", n, "Collection");
			Reading(s, (first, "Value"), (last, "Number"), (size, "Count"), (random, "Value"));

			var end = RunToEnd(s);
			Assert.Equal(new[] { values[0], values[values.Length - 1], values.Length.ToString() }, end.Take(3));
			// Each End evaluates the outputs again, so the random item is drawn anew; a hundred
			// draws are expected to hit all three items, compared as sorted strings "2", "4", "9".
			var drawn = Enumerable.Range(0, 100).Select(i => s.End()[3]).Distinct().OrderBy(v => v);
			Assert.Equal(values.OrderBy(v => v), drawn);

			// A collection input left unlinked reads as no items: Iterate goes straight to Break.
			var loop = new NodeScript();
			var iterate = Add(loop, new IterateNode());
			var body = Add(loop, new MarkNode());
			Link(iterate, "Repeat", body, "Previous");
			var none = Add(loop, new CollectionSizeNode());
			Reading(loop, (none, "Count"));
			// Start leads into Iterate and its Break into Exit, so with no items the flow skips
			// the body entirely.
			Link(iterate, "Break", loop.Nodes.OfType<ExitNode>().Single(), "Previous");
			Link(loop.Nodes.OfType<StartNode>().Single(), "Next", iterate, "Previous");
			Assert.Equal(new List<string> { "0" }, RunToEnd(loop));
			Assert.Equal(0, body.hits);
		}

		static string Text(double x, double y, double z)
		{
			// Rounds each component and joins them with commas, the same text form the coordinate
			// nodes produce.
			return (int)Math.Round(x) + "," + (int)Math.Round(y) + "," + (int)Math.Round(z);
		}

		[Fact]
		public void CoordsNodesShareOneTextFormAndGenerateShapes()
		{
			var s = new NodeScript();
			var center = Add(s, new ConstCoordsNode());
			Set(center, "X", "3", "Y", "4", "Z", "1");
			var end = Add(s, new ConstCoordsNode());
			Set(end, "X", "13", "Y", "-6", "Z", "3");
			var circle = Add(s, new GenCoordsCircleNode());
			Link(center, "Coords", circle, "Center");
			Set(circle, "Radius", "10", "Ammount", "6");
			var line = Add(s, new GenCoordsLineNode());
			Link(center, "Coords", line, "A");
			Link(end, "Coords", line, "B");
			Set(line, "Ammount", "3");
			var square = Add(s, new GenCoordsSquareNode());
			Link(center, "Coords", square, "Center");
			Set(square, "Size", "4", "Ammount", "8");
			var lastOnCircle = Add(s, new CollectionLastNode());
			Link(circle, "Collection", lastOnCircle, "Collection");
			var split = Add(s, new CoordsSplitNode());
			Link(lastOnCircle, "Value", split, "Coords");
			var near = Add(s, new CoordNearNode());
			Link(end, "Coords", near, "Position");
			Link(center, "Coords", near, "Center");
			Set(near, "Radius", "14");
			Reading(s, (split, "X"), (split, "Y"), (split, "Z"), (near, "Result"));

			// The circle's last of six points is i = 5 at 300 degrees: 3 + 10 cos a = 8 and 4 + 10
			// sin a ≈ -4.66, which rounds to -5.
			double a = 2 * Math.PI * 5 / 6;
			Assert.Equal(new List<string> { Math.Round(3 + 10 * Math.Cos(a)).ToString(), Math.Round(4 + 10 * Math.Sin(a)).ToString(), "1",
				Math.Sqrt(10 * 10 + 10 * 10 + 2 * 2) <= 14 ? "1" : "0" }, RunToEnd(s));
			Set(near, "Radius", "15");
			Assert.Equal("1", s.End()[3]);

			var points = new List<string>();
			circle.EvaluateCollection(points);
			Assert.Equal(Enumerable.Range(0, 6).Select(i => Text(3 + 10 * Math.Cos(Math.PI * i / 3), 4 + 10 * Math.Sin(Math.PI * i / 3), 1)), points);
			Assert.Equal(ConnectionKind.Coords, circle.GetCollectionKind());
			points.Clear();
			line.EvaluateCollection(points);
			// Three points on the line are its two ends and the midpoint (8,-1,2).
			Assert.Equal(new[] { Text(3, 4, 1), Text(8, -1, 2), Text(13, -6, 3) }, points);
			points.Clear();
			square.EvaluateCollection(points);
			// A square of size 4 about (3,4) spans 1 to 5 on X and 2 to 6 on Y; eight points walk
			// its edges 2 units apart from (1,2), with Z kept at 1.
			Assert.Equal(new[] { Text(1, 2, 1), Text(3, 2, 1), Text(5, 2, 1), Text(5, 4, 1), Text(5, 6, 1), Text(3, 6, 1), Text(1, 6, 1), Text(1, 4, 1) }, points);
		}

		[Fact]
		public void TimerRepeatsItsFlowCountTimesAtItsFrequencyThenBreaks()
		{
			const int frequency = 20, count = 3;
			var s = new NodeScript();
			var start = Add(s, new StartNode());
			var timer = Add(s, new TimerNode());
			var body = Add(s, new MarkNode());
			var cont = Add(s, new ContinueNode());
			var exit = Add(s, new ExitNode());
			Link(start, "Next", timer, "Previous");
			Set(timer, "Frequency", frequency.ToString(), "Count", count.ToString());
			Link(timer, "Repeat", body, "Previous");
			Link(body, "Next", cont, "Previous");
			Link(timer, "Break", exit, "Previous");
			Link(timer, "Count", exit, "Output 0");

			var watch = Stopwatch.StartNew();
			Assert.True(s.Start(null));
			while (s.Run())
			{
				// The body may run at most once per 1/20 s elapsed, with 0.1 as slack.
				Assert.True(body.hits <= watch.Elapsed.TotalSeconds * frequency + 0.1);
				System.Threading.Thread.Sleep(5);
			}
			Assert.Equal(count, body.hits);
			Assert.Equal(new List<string> { count.ToString() }, s.End());
			// Three repeats at 20 per second take at least 0.15 s.
			Assert.InRange(watch.Elapsed.TotalSeconds, (double)count / frequency, 2.0);
		}

		[Fact]
		public void RaisedEventsStartTheirMembersFlowAndReleaseWaitsOnTheirChannel()
		{
			var s = new NodeScript();
			var events = Add(s, new EventNode());
			// EventNode has one output for each member of the attributed enum.
			Assert.Equal(Enum.GetValues(typeof(DoorEvent)).Length, events.Outputs.Count);
			var closed = Add(s, new MarkNode());
			// Flow outputs are named by the event's integer value, so Close is "Flow 1".
			Link(events, "Flow " + (int)DoorEvent.Close, closed, "Previous");
			var start = Add(s, new StartNode());
			var wait = Add(s, new WaitEventNode());
			var knocked = Add(s, new MarkNode());
			Link(start, "Next", wait, "Previous");
			Set(wait, "Channel", ((int)DoorEvent.Knock).ToString());
			Link(wait, "Next", knocked, "Previous");

			Assert.True(s.Start(null));
			// While the wait node holds, Run keeps returning true; raising Open does not release a
			// wait on the Knock channel.
			for (int i = 0; i < 5; i++)
				Assert.True(s.Run());
			s.RaiseEvent(DoorEvent.Open);
			for (int i = 0; i < 5; i++)
				Assert.True(s.Run());
			Assert.Equal(0, knocked.hits + closed.hits);
			s.RaiseEvent(DoorEvent.Knock);
			while (s.Run()) { }
			Assert.Equal((1, 0), (knocked.hits, closed.hits));

			// The script has ended: an event starts its flow again.
			s.RaiseEvent(DoorEvent.Close);
			while (s.Run()) { }
			Assert.Equal((1, 1), (knocked.hits, closed.hits));

			// A flow whose first node waits is held once, and released by its channel.
			Link(events, "Flow " + (int)DoorEvent.Open, wait, "Previous");
			s.RaiseEvent(DoorEvent.Open);
			for (int i = 0; i < 5; i++)
				Assert.True(s.Run());
			s.RaiseEvent(DoorEvent.Knock);
			for (int i = 0; i < 5; i++)
				s.Run();
			Assert.Equal((2, 1), (knocked.hits, closed.hits));
		}

		class Labels : LunarWatcher
		{
			public Labels(LunarNode node) : base(node) { }
			/// <summary>
			/// Maps the label "name" to key 2, the key of the hero's name child, so a field select
			/// by "name" finds it.
			/// </summary>
			public override ulong GetKeyForLabel(string label) { return label == "name" ? 2UL : 0; }
		}

		[Fact]
		public void DatabaseNodesResolvePathsAndFieldsInTheScriptsDatabase()
		{
			var lib = new LunarLibrary();
			LunarNode hero = lib.Root.CreateChild(5);
			new Labels(hero);
			LunarNode name = hero.CreateChild(2);
			name.SetValue("Ann");
			LunarNode bag = hero.CreateChild(3);
			var inBag = new[] { bag.CreateChild(), bag.CreateChild() };

			var s = new NodeScript { Database = lib };
			var input = Add(s, new DatabaseInputNode());
			// The slashes around 5 still resolve to the root's child 5; "5/name" below reaches the
			// same node by a label.
			Set(input, "Path", "/5/");
			var field = Add(s, new FieldSelectNode());
			Link(input, "Object", field, "Object");
			Set(field, "Name", "name");
			var direct = Add(s, new DatabaseInputNode());
			Set(direct, "Path", "5/name");
			var bagField = Add(s, new FieldSelectNode());
			Link(input, "Object", bagField, "Object");
			// A numeric field name selects the child with that key, here the bag, whose collection
			// lists its children's IDs in creation order.
			Set(bagField, "Name", "3");
			Reading(s, (input, "Object"), (field, "Value"), (field, "Object"), (direct, "Object"));

			Assert.Equal(new List<string> { hero.ID.ToString(), "Ann", name.ID.ToString(), name.ID.ToString() }, RunToEnd(s));
			var items = new List<string>();
			bagField.EvaluateCollection(items);
			Assert.Equal(inBag.Select(n => n.ID.ToString()), items);
			Set(field, "Name", "nothing");
			// A field name matching no child reads as an empty string.
			Assert.Equal("", s.End()[1]);
		}
	}
}
