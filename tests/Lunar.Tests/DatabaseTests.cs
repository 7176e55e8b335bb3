/*
 * Exercises the node database: a tree of keyed nodes with typed values, versions and watcher
 * callbacks, its binary save and load, and classes generated from the DbGen.Schema types. The
 * generated code is compiled once with Roslyn and loaded from memory, then wrapped around a node
 * by reflection and driven through dynamic, so its property reads and writes are checked against
 * the child nodes they touch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lunar.Database.Core;
using Lunar.Database.Generator;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace DbGen.Schema
{
	public enum Rank { Low, High }
	/// <summary>
	/// Explicit values matter: dictionary entries are stored under the member's numeric value, so
	/// Hand lands under child key 4.
	/// </summary>
	public enum Slot { Head = 1, Hand = 4 }

	/// <summary>
	/// Generator input: the tests find fields under child keys in declaration order, name at 1
	/// through slots at 12 (rank 3, weapon 5, items 6, charm 7, face 8).
	/// </summary>
	public class Hero
	{
		public string name;
		public int level;
		public Rank rank;
		public float speed;
		/// <summary>
		/// Both fields are Item, yet the tests use Weapon as one nested object and Items as a
		/// collection with CreateItem and FindItem.
		/// </summary>
		public Item weapon;
		public Item items;
		/// <summary>
		/// Its node exists only after AddCharm, and RemoveCharm hides it rather than deleting it.
		/// </summary>
		[LunarNullable] public int charm;
		public Lunar.Orm.Bitmap face;
		public long gold;
		public double weight;
		public char mark;
		[LunarDictionary(typeof(Slot), 0)] public int slots;
	}

	public class Item
	{
		public string title;
	}
}

namespace Lunar.Tests
{
	public class DatabaseTests
	{
		/// <summary>
		/// Logs each watcher callback as text so a test can compare the exact order and count of
		/// notifications.
		/// </summary>
		class Recorder : LunarWatcher
		{
			public List<string> events = new List<string>();
			public Recorder(LunarNode node) : base(node) { }
			public override void OnChildAdd(LunarNode child) { events.Add("add " + child.Key); }
			public override void OnChildRemove(LunarNode child) { events.Add("remove " + child.Key); }
			public override void OnChildChange(LunarNode child) { events.Add("change " + child.Key); }
			public override void OnHide() { events.Add("hide"); }
			public override void OnMove() { events.Add("move"); }
		}

		[Fact]
		public void NodeTreeKeepsValuesVersionsFlagsAndTellsWatchers()
		{
			var lib = new LunarLibrary();
			LunarNode hero = lib.Root.CreateChild(5);
			var heroLog = new Recorder(hero);
			var rootLog = new Recorder(lib.Root);
			LunarNode name = hero.CreateChild(2);
			// Creating an existing key returns that child instead of a second one; keyless
			// creation gives 3 after 2 here, and 6 after 5 at the root.
			Assert.Same(name, hero.CreateChild(2));
			Assert.Equal(3UL, hero.CreateChild().Key);
			Assert.Same(name, lib.FindNode(name.ID));
			Assert.Same(hero, name.Root);
			Assert.Null(lib.FindNode(0));

			name.SetValue("Ann");
			// An equal value neither bumps the version nor notifies: the seven SetValue calls here
			// yield version 6 and six change events.
			name.SetValue("Ann");
			Assert.Equal(1U, name.Version);
			name.SetValue(-7);
			Assert.Equal(2U, name.Version);
			Assert.Equal("-7", name.GetValue<string>());
			name.SetValue(true);
			Assert.True(name.GetValue<bool>());
			// A stored bool reads as 0 through GetValue<int>, while the earlier int read back as
			// text through GetValue<string>.
			Assert.Equal(0, name.GetValue<int>());
			var date = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc);
			name.SetValue(date);
			Assert.Equal(date, name.GetValue<DateTime>().ToUniversalTime());
			name.SetValue(2.75f);
			Assert.Equal(2.75f, name.GetValue<float>());
			name.SetValue(ulong.MaxValue);
			Assert.Equal(ulong.MaxValue, name.GetValue<ulong>());
			Assert.Equal(6U, name.Version);

			LunarNode friend = lib.Root.CreateChild();
			Assert.Equal(6UL, friend.Key);
			LunarNode link = hero.CreateChild(4);
			link.SetValue(friend);
			Assert.Same(friend, link.GetValue<LunarNode>());
			Assert.Equal("[" + friend.ID + "]", link.GetValue<string>());
			var blob = new LunarBlob(new byte[] { 1, 2, 3 });
			link.SetValue(blob);
			Assert.Equal(LunarValueKind.File, link.ValueKind);
			Assert.Same(blob, link.GetValue<LunarBlob>());

			// Repeating Hide or the same Position notifies only once; hiding hero also reaches the
			// root's watcher as the removal of key 5.
			hero.Hide();
			hero.Hide();
			hero.Position = new LunarPosition { X = 1, Y = 2 };
			hero.Position = new LunarPosition { X = 1, Y = 2 };
			hero.RemoveChild(link);
			Assert.Null(hero.FindChild(4));

			Assert.Equal(new[] { "add 2", "add 3", "change 2", "change 2", "change 2", "change 2", "change 2", "change 2",
				"add 4", "change 4", "change 4", "hide", "move", "remove 4" }, heroLog.events);
			Assert.Equal(new[] { "add 6", "remove 5" }, rootLog.events);
		}

		[Fact]
		public void SavedTreeLoadsIntoNewLibrary()
		{
			var lib = new LunarLibrary();
			LunarNode hero = lib.Root.CreateChild(5);
			LunarNode level = hero.CreateChild(300);
			level.SetValue(42);
			using (var s = new MemoryStream())
			{
				var w = new BinaryWriter(s);
				// The node's save begins with its ID and its parent's ID, then key 300 in 7-bit
				// groups, low first, with the high bit marking continuation: 0xAC then 0x02.
				level.Save(w);
				w.Flush();
				Assert.Equal(new byte[] { (byte)level.ID, (byte)hero.ID, 300 & 0x7F | 0x80, 300 >> 7, 0, 1, 0, 0, 0, (byte)LunarValueKind.Int, 42 }, s.ToArray());
			}

			hero.SetValue("Hero");
			hero.SearchID = 77;
			hero.Hide();
			LunarNode story = hero.CreateChild(1);
			story.SetValue(string.Concat(Enumerable.Repeat("once upon a time ", 50)));
			story.isCompressed = true;
			LunarNode picture = hero.CreateChild(2);
			picture.SetValue(new LunarBlob(new byte[] { 9, 8, 7 }));
			LunarNode friend = lib.Root.CreateChild(8);
			friend.SetValue(DateTime.UnixEpoch.AddDays(1000));
			LunarNode link = hero.CreateChild(3);
			link.SetValue(friend);
			byte[] data = lib.Save();

			var copy = new LunarLibrary();
			copy.Load(data);
			// Saving the loaded copy must give identical bytes, so compression, hiding, search ID
			// and links all survive the round trip.
			Assert.Equal(data, copy.Save());
			LunarNode hero2 = copy.Root.FindChild(5);
			Assert.Equal(hero.ID, hero2.ID);
			Assert.Equal("Hero", hero2.GetValue<string>());
			Assert.True(hero2.isHidden);
			Assert.Equal(77U, hero2.SearchID);
			// Children come back in creation order, not key order.
			Assert.Equal(new ulong[] { 300, 1, 2, 3 }, hero2.Children.Select(c => c.Key));
			Assert.Equal(42, hero2.FindChild(300).GetValue<int>());
			Assert.Equal(story.GetValue<string>(), hero2.FindChild(1).GetValue<string>());
			Assert.Equal(new byte[] { 9, 8, 7 }, hero2.FindChild(2).GetValue<LunarBlob>().data);
			// The link resolves to the copy's own node, not the original library's.
			Assert.Same(copy.Root.FindChild(8), hero2.FindChild(3).GetValue<LunarNode>());
			Assert.Equal(friend.GetValue<DateTime>(), copy.Root.FindChild(8).GetValue<DateTime>());
			Assert.True(copy.Root.CreateChild().ID > friend.ID);
		}

		/// <summary>
		/// Built once for all generator tests: writes Hero.cs and Item.cs to a temporary folder,
		/// compiles them against the framework assemblies plus the Lunar and test assemblies, and
		/// loads the image from memory, so the folder can be deleted in finally.
		/// </summary>
		static readonly Lazy<Assembly> generated = new Lazy<Assembly>(() =>
		{
			string dir = Path.Combine(Path.GetTempPath(), "lunar-gen-" + Guid.NewGuid().ToString("N"));
			try
			{
				Assert.True(Lunar.Database.Generator.LunarSchema.GenerateClasses("DbGen", dir, typeof(DatabaseTests).Assembly));
				string[] files = Directory.GetFiles(dir, "*.cs").Select(Path.GetFileName).OrderBy(f => f).ToArray();
				Assert.Equal(new[] { "Hero.cs", "Item.cs" }, files);
				var refs = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator)
					.Concat(new[] { typeof(LunarNode).Assembly.Location, typeof(DatabaseTests).Assembly.Location })
					.Distinct().Select(p => MetadataReference.CreateFromFile(p));
				var parse = new CSharpParseOptions(LanguageVersion.CSharp9);
				var compilation = CSharpCompilation.Create("DbGenModel",
					Directory.GetFiles(dir, "*.cs").Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), parse)),
					refs, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
				using (var s = new MemoryStream())
				{
					var result = compilation.Emit(s);
					Assert.True(result.Success, string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
					return Assembly.Load(s.ToArray());
				}
			}
			finally
			{
				if (Directory.Exists(dir)) { Directory.Delete(dir, true); }
			}
		});

		[Fact]
		public void GeneratedClassReadsAndWritesItsNode()
		{
			var lib = new LunarLibrary();
			LunarNode node = lib.Root.CreateChild(1);
			// The generated class wraps the given node; its setters write straight into the
			// children the asserts below read by key.
			dynamic hero = Activator.CreateInstance(generated.Value.GetType("DbGen.Model.Hero"), node);
			hero.Name = "Ann";
			hero.Level = 12;
			hero.Rank = DbGen.Schema.Rank.High;
			hero.Speed = 1.25f;
			hero.Weapon.Title = "Axe";
			hero.Face = new LunarBlob(new byte[] { 5 });
			hero.Gold = 5000000000L;
			hero.Weight = 72.5;
			hero.Mark = 'x';
			Assert.Equal("Ann", node.FindChild(1).GetValue<string>());
			Assert.Equal(12, node.FindChild(2).GetValue<int>());
			Assert.Equal((int)DbGen.Schema.Rank.High, node.FindChild(3).GetValue<int>());
			Assert.Equal("Axe", node.FindChild(5).FindChild(1).GetValue<string>());
			Assert.Equal(new byte[] { 5 }, node.FindChild(8).GetValue<LunarBlob>().data);

			// A fresh wrapper over the same node reads every value back, so the values live in the
			// node, not in the object.
			dynamic again = Activator.CreateInstance(generated.Value.GetType("DbGen.Model.Hero"), node);
			Assert.Equal("Ann", (string)again.Name);
			Assert.Equal(1.25f, (float)again.Speed);
			Assert.Equal("Axe", (string)again.Weapon.Title);
			Assert.Equal(5000000000L, (long)again.Gold);
			Assert.Equal(72.5, (double)again.Weight);
			Assert.Equal('x', (char)again.Mark);
			// The rank node holds the int 1, but GetValueForNode renders it as the member name.
			Assert.Equal("High", (string)again.GetValueForNode(node.FindChild(3)));
		}

		[Fact]
		public void GeneratedCollectionsNullablesAndLabels()
		{
			var lib = new LunarLibrary();
			LunarNode node = lib.Root.CreateChild(1);
			dynamic hero = Activator.CreateInstance(generated.Value.GetType("DbGen.Model.Hero"), node);

			dynamic first = hero.Items.CreateItem();
			dynamic second = hero.Items.CreateItem();
			second.Title = "kept";
			// After the first item's node is removed directly, a new item must not reuse the
			// second item's node, and two items remain.
			node.FindChild(6).RemoveChild((LunarNode)first.TargetNode);
			dynamic third = hero.Items.CreateItem();
			Assert.NotSame(second.TargetNode, third.TargetNode);
			Assert.Equal("kept", (string)hero.Items.FindItem((ulong)second.TargetNode.Key).Title);
			Assert.Equal(2, ((IEnumerable<object>)hero.Items.Items).Count());

			Assert.Null(node.FindChild(7));
			// AddCharm returns 0 while the node is absent; after RemoveCharm only hides it,
			// AddCharm returns the kept 4.
			Assert.Equal(0, (int)hero.AddCharm());
			hero.Charm = 4;
			Assert.Equal(4, node.FindChild(7).GetValue<int>());
			hero.RemoveCharm();
			Assert.True(node.FindChild(7).isHidden);
			Assert.Equal(4, (int)hero.AddCharm());

			// Dictionary entries live under their enum member's value.
			hero.HeadSlot = 3;
			hero.HandSlot = 7;
			Assert.Equal(3, (int)hero.HeadSlot);
			Assert.Equal(7, node.FindChild(12).FindChild((ulong)DbGen.Schema.Slot.Hand).GetValue<int>());
			dynamic again = Activator.CreateInstance(generated.Value.GetType("DbGen.Model.Hero"), node);
			Assert.Equal(3, (int)again.HeadSlot);

			LunarNode items = node.FindChild(6);
			// A node's label maps back to its key, and the items node's label is its schema field
			// name.
			Assert.Equal(items.Key, (ulong)hero.GetKeyForLabel((string)hero.GetLabelForNode(items)));
			Assert.Equal("items", items.ToString());
		}
	}
}
