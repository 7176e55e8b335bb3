/*
 * Exercises the multiplayer layer over loopback UDP: registered messages and callbacks between a
 * server and a client, rooms that number players and fan messages out to them, and shutdown of the
 * receive threads. The test server and client note their receiving thread and set an event once
 * receiving begins, so a test can wait for that thread and later join it. Pump calls Update on the
 * given handlers until a condition holds or five seconds pass, and Read decodes raw datagrams as a
 * two-byte opcode followed by a four-byte number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lunar.Multiplayer;
using Lunar.Tests;
using Xunit;

public class NetworkTests
{
	/// <summary>
	/// Opcodes are ushort to match the two-byte opcode each datagram starts with.
	/// </summary>
	enum Op : ushort { Ping = 1, Pong = 2, Info = 3, Chat = 4, Left = 5 }

	class Ping : NetworkMessage
	{
		public int value;
		public override void Serialize(BinaryWriter writer) { writer.Write(value); }
		public override void Unserialize(BinaryReader reader) { value = reader.ReadInt32(); }
		public override ushort GetOpcode() { return (ushort)Op.Ping; }
	}

	class Pong : NetworkMessage
	{
		public string text;
		public override void Serialize(BinaryWriter writer) { writer.Write(text); }
		public override void Unserialize(BinaryReader reader) { text = reader.ReadString(); }
		public override ushort GetOpcode() { return (ushort)Op.Pong; }
	}

	/// <summary>A message the server only sends: an opcode and a number.</summary>
	class Note : NetworkMessage
	{
		readonly Op op;
		readonly uint value;
		public Note(Op op, uint value) { this.op = op; this.value = value; }
		/// <summary>
		/// Only the number is written, so a Note datagram is six bytes: opcode then value.
		/// Unserialize is empty because the tests never decode one.
		/// </summary>
		public override void Serialize(BinaryWriter writer) { writer.Write(value); }
		public override void Unserialize(BinaryReader reader) { }
		public override ushort GetOpcode() { return (ushort)op; }
	}

	class TestServer : NetworkServer
	{
		public Thread receiver;
		public readonly ManualResetEventSlim receiving = new ManualResetEventSlim();
		public TestServer(int port) : base(null, port) { }
		protected override NetworkRoom CreateRoom(uint ID) { return new TestRoom(this, ID); }
		protected override NetworkMessage ReceiveMessage()
		{
			// The thread is recorded before the base call blocks, so tests can join it after
			// Close.
			receiver = Thread.CurrentThread;
			receiving.Set();
			return base.ReceiveMessage();
		}
	}

	/// <summary>A game's client: no client class exists, each one receives for itself.</summary>
	class TestClient : NetworkHandler
	{
		public Thread receiver;
		public readonly ManualResetEventSlim receiving = new ManualResetEventSlim();
		public TestClient(int port) : base(null, port, "127.0.0.1") { }
		protected override NetworkMessage ReceiveMessage()
		{
			receiver = Thread.CurrentThread;
			receiving.Set();
			var from = new IPEndPoint(IPAddress.Any, 0);
			// The client decodes with its own Port, the same key its message types were registered
			// under.
			return DecodeMessage(Client.Receive(ref from), Port, from);
		}
	}

	class TestRoom : NetworkRoom
	{
		public float ticked;
		public TestRoom(NetworkHandler handler, uint ID) : base(handler, Mode.Server, ID) { }
		public override void Update(float deltaTime) { ticked += deltaTime; }
		/// <summary>
		/// Each Info message carries the joining or present player's ID as its number.
		/// </summary>
		public override NetworkMessage CreatePlayerInfoMessage(NetworkPlayer player) { return new Note(Op.Info, player.ID); }
	}

	class TestPlayer : NetworkPlayer
	{
		public TestPlayer(IPEndPoint endpoint) : base(endpoint) { }
		public override void Serialize(BinaryWriter writer) { }
		public override void Unserialize(BinaryReader reader) { }
	}

	static int FreePort()
	{
		// Binding to port 0 lets the system choose a free port, which is released when the probe
		// is disposed so the server can bind it.
		using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
	}

	static UdpClient RawClient()
	{
		var raw = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		// The five-second timeout makes Read throw instead of hanging when an expected datagram
		// never arrives.
		raw.Client.ReceiveTimeout = 5000;
		return raw;
	}

	static void Pump(Func<bool> done, params NetworkHandler[] handlers)
	{
		var until = DateTime.UtcNow.AddSeconds(5);
		// The final assert fails the test if the five-second deadline passed before the condition
		// held.
		while (!done() && DateTime.UtcNow < until)
		{
			foreach (var handler in handlers)
				handler.Update();
			Thread.Sleep(1);
		}
		Assert.True(done());
	}

	/// <summary>The opcodes and numbers of the next n datagrams, then checks that nothing else came.</summary>
	static (Op, uint)[] Read(UdpClient raw, int n)
	{
		var got = new (Op, uint)[n];
		for (int i = 0; i < n; i++)
		{
			var from = new IPEndPoint(IPAddress.Any, 0);
			var data = raw.Receive(ref from);
			// BitConverter reads in host byte order: bytes 0 and 1 are the opcode and bytes 2 to 5
			// the number.
			got[i] = ((Op)BitConverter.ToUInt16(data, 0), BitConverter.ToUInt32(data, 2));
		}
		Assert.Equal(0, raw.Available);
		return got;
	}

	[Fact]
	public void ClientMessageReachesTheServerCallbackAndTheReplyReachesTheClient()
	{
		int port = FreePort();
		// Registration is keyed by port, so each test's fresh port keeps its message types apart
		// from other tests.
		NetworkProtocol.RegisterMessage(port, Op.Ping, typeof(Ping));
		NetworkProtocol.RegisterMessage(port, Op.Pong, typeof(Pong));
		var server = new TestServer(port);
		var client = new TestClient(port);
		try
		{
			var pings = new List<int>();
			server.RegisterCallback(Op.Ping, (handler, msg) =>
			{
				int value = ((Ping)msg).value;
				pings.Add(value);
				handler.SendMessage(new Pong { text = "pong " + value }, msg.endPoint);
				return true;
			});
			string reply = null;
			client.RegisterCallback(Op.Pong, (handler, msg) => { reply = ((Pong)msg).text; return false; });

			client.SendMessage(new Ping { value = 7 }, null);
			Pump(() => reply != null, server, client);
			Assert.Equal(new[] { 7 }, pings);
			Assert.Equal("pong 7", reply);

			// On the wire: a little-endian opcode, then the body; a string is length-prefixed UTF-8.
			using (var raw = RawClient())
			{
				// Opcode 1 is Ping; the body bytes 40, 1, 0, 0 read as 40 + 1 × 256 = 296.
				raw.Send(new byte[] { 1, 0, 40, 1, 0, 0 }, 6, new IPEndPoint(IPAddress.Loopback, port));
				Pump(() => pings.Count == 2, server);
				Assert.Equal(256 + 40, pings[1]);
				var from = new IPEndPoint(IPAddress.Any, 0);
				var text = Encoding.UTF8.GetBytes("pong 296");
				// BinaryWriter writes a short string's length in one byte, here 8 for "pong 296",
				// before its UTF-8 bytes.
				Assert.Equal(new byte[] { 2, 0, (byte)text.Length }.Concat(text), raw.Receive(ref from));
			}
		}
		finally
		{
			client.Close();
			server.Close();
		}
	}

	[Fact]
	public void RoomsNumberPlayersInJoinOrderAndTellTheOthersOfJoinsMessagesAndRemovals()
	{
		var server = new TestServer(FreePort());
		var socks = new[] { RawClient(), RawClient(), RawClient() };
		try
		{
			var room = (TestRoom)server.CreateRoom();
			// Rooms get IDs from 1 in creation order.
			Assert.Equal(new uint[] { 1, 2 }, new[] { room.ID, server.CreateRoom().ID });
			var players = socks.Select(s => new TestPlayer((IPEndPoint)s.Client.LocalEndPoint)).ToArray();
			foreach (var player in players)
				Assert.True(room.AddPlayer(player));
			Assert.Equal(new uint[] { 1, 2, 3 }, players.Select(p => p.ID));

			Assert.True(room.ShareMessage(2, new Note(Op.Chat, 99)));
			Assert.True(room.RemovePlayer(1, new Note(Op.Left, 1)));
			// Removing an ID that is no longer in the room returns false.
			Assert.False(room.RemovePlayer(1, new Note(Op.Left, 1)));
			Assert.Null(room.FindPlayer(1));
			Assert.Equal(2, room.playerCount);

			// Each hears of those already there when it joins and of each later newcomer; the sender
			// of the chat and the removed player hear nothing of their own.
			Assert.Equal(new[] { (Op.Info, 2u), (Op.Info, 3u), (Op.Chat, 99u) }, Read(socks[0], 3));
			Assert.Equal(new[] { (Op.Info, 1u), (Op.Info, 3u), (Op.Left, 1u) }, Read(socks[1], 3));
			Assert.Equal(new[] { (Op.Info, 1u), (Op.Info, 2u), (Op.Chat, 99u), (Op.Left, 1u) }, Read(socks[2], 4));

			// The server's Update ticks its rooms, once 0.03 s have passed.
			server.Update();
			Thread.Sleep(40);
			server.Update();
			Assert.True(room.ticked >= 0.03f);
		}
		finally
		{
			server.Close();
			foreach (var s in socks)
				s.Dispose();
		}
	}

	[Fact]
	public void CloseEndsTheReceiveThreadsAndFreesThePort()
	{
		int port = FreePort();
		var server = new TestServer(port);
		var client = new TestClient(port);
		Assert.True(server.receiving.Wait(5000));
		Assert.True(client.receiving.Wait(5000));
		// The receive thread is a foreground thread, so Close has to end it for the process to be
		// able to exit.
		Assert.False(server.receiver.IsBackground);

		// Closing decodes nothing, so nothing is logged as an error.
		Assert.Equal("", ScriptTests.Errors(() =>
		{
			server.Close();
			client.Close();
			Assert.True(server.receiver.Join(5000));
			Assert.True(client.receiver.Join(5000));
		}));
		// Binding a new socket to the same port succeeds only once the server has let it go.
		using (new UdpClient(port)) { }
	}
}
