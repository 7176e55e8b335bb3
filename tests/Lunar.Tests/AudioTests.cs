using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lunar.Audio.Midi;
using Lunar.Audio.Midi.Event;
using Xunit;

public class AudioTests
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "lunar-audio-" + Guid.NewGuid().ToString("N"));

	/// <summary>A Standard MIDI File of the given tracks (their bytes after the MTrk length).</summary>
	static string WriteMidi(string name, int format, int division, params byte[][] tracks)
	{
		var b = new List<byte>();
		b.AddRange(new byte[] { (byte)'M', (byte)'T', (byte)'h', (byte)'d', 0, 0, 0, 6, 0, (byte)format, 0, (byte)tracks.Length, (byte)(division >> 8), (byte)division });
		foreach (var t in tracks)
		{
			b.AddRange(new byte[] { (byte)'M', (byte)'T', (byte)'r', (byte)'k', 0, 0, (byte)(t.Length >> 8), (byte)t.Length });
			b.AddRange(t);
		}
		Directory.CreateDirectory(Root);
		var path = Path.Combine(Root, name);
		File.WriteAllBytes(path, b.ToArray());
		return path;
	}

	// Job 5: status, channel and data of the event classes, and the file parser's running status,
	// var-length deltas, tempo, text and system exclusive events.
	[Fact]
	public void EventModelDecodesAndMidiFileReadsTracksWithRunningStatus()
	{
		var on = new MidiEvent(0, 0x93, 60, 100);
		Assert.Equal((3, 0x90, 60, 100), (on.Channel, on.Command, on.Data1, on.Data2));
		Assert.Equal("MidiEvent: Note_On", on.ToString());
		Assert.Equal("MidiEvent: Controller(Hold_Pedal)", new MidiMessage(0, 2, 0xB0, 64, 127).ToString());
		var msg = new MidiMessage(0, 5, 0xE0, 1, 2);
		Assert.Equal((5, 0xE0, 1, 2), (msg.Channel, msg.Command, msg.Data1, msg.Data2));
		var sysex = new SystemExclusiveEvent(0, 0xF0, 0x1234, new byte[0]);
		Assert.Equal((-1, 0xF0, 0x34, 0x12, 0x1234), (sysex.Channel, sysex.Command, sysex.Data1, sysex.Data2, sysex.ManufacturerId));

		var path = WriteMidi("parse.mid", 1, 480,
			new byte[] { 0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20, 0, 0xFF, 0x03, 2, (byte)'h', (byte)'i', 0, 0xFF, 0x2F, 0 },
			// Note on, then a running-status note on after a two-byte delta (200 = 81 48), a program
			// change (one data byte), a system exclusive and a note off.
			new byte[] { 0, 0x91, 69, 90, 0x81, 0x48, 72, 80, 0, 0xC1, 48, 0, 0xF0, 2, 0x43, 0xF7, 0x83, 0x60, 0x81, 69, 0, 0, 0xFF, 0x2F, 0 });
		var file = new MidiFile(path);
		Assert.Equal((1, 480, 2), (file.Format, file.Division, file.Tracks.Length));
		var tempo = Assert.IsType<MetaNumberEvent>(file.Tracks[0][0]);
		Assert.Equal((0x51, 500000, -1), (tempo.MetaStatus, tempo.Value, tempo.Channel));
		Assert.Equal("hi", Assert.IsType<MetaTextEvent>(file.Tracks[0][1]).Text);
		var t = file.Tracks[1];
		Assert.Equal(new[] { 0, 200, 0, 0, 480, 0 }, t.Select(e => e.DeltaTime));
		Assert.Equal(new[] { 0x90, 0x90, 0xC0, 0xF0, 0x80, 0xFF }, t.Select(e => e.Command));
		Assert.Equal((1, 72, 80), (t[1].Channel, t[1].Data1, t[1].Data2));
		Assert.Equal(48, t[2].Data1);
		Assert.Equal(new byte[] { 0x43, 0xF7 }, Assert.IsType<SystemExclusiveEvent>(t[3]).Data);
	}
}
