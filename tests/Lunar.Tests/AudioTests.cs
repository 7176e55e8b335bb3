using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lunar.Audio.Core;
using Lunar.Audio.Midi;
using Lunar.Audio.Midi.Event;
using Lunar.MIDI;
using Lunar.Music;
using Lunar.Tests;
using Lunar.Utils;
using UnityEngine;
using Xunit;

public class AudioTests : IDisposable
{
	readonly string Root = Path.Combine(Path.GetTempPath(), "lunar-audio-" + Guid.NewGuid().ToString("N"));

	public AudioTests()
	{
		HostLoop.Reset();
		Resources.Folder = Root;
	}

	public void Dispose()
	{
		HostLoop.Reset();
		Resources.Folder = null;
		AudioManager.SFX_Volume = AudioManager.BGM_Volume = 1.0f;
		if (Directory.Exists(Root)) Directory.Delete(Root, true);
	}

	/// <summary>A silent mono 16-bit WAV of the given length at 8 kHz, under the test's resources folder.</summary>
	void WriteWav(string name, float seconds)
	{
		int size = (int)(seconds * 8000) * 2;
		var w = new BinaryWriter(new MemoryStream());
		w.Write("RIFF".ToCharArray()); w.Write(36 + size); w.Write("WAVEfmt ".ToCharArray());
		w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
		w.Write("data".ToCharArray()); w.Write(size); w.Write(new byte[size]);
		var path = Path.Combine(Root, name + ".wav");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, ((MemoryStream)w.BaseStream).ToArray());
	}

	static AudioSource Source(string child, string clip = null)
	{
		var t = AudioManager.Instance.transform;
		var sources = (child == null ? t.FindChild("Emitters").Cast<Transform>() : new[] { t.FindChild(child) }).Select(c => c.GetComponent<AudioSource>());
		return sources.Single(s => clip == null || (s.clip != null && s.clip.name == clip));
	}

	static void Frames(int count, Action update = null)
	{
		for (int i = 0; i < count; i++)
		{
			HostLoop.Frame(0.25f);
			if (update != null) update();
		}
	}

	/// <summary>A Standard MIDI File of the given tracks (their bytes after the MTrk length).</summary>
	string WriteMidi(string name, int format, int division, params byte[][] tracks)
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
		var path = WriteMidi("parse.mid", 1, 480,
			new byte[] { 0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20, 0, 0xFF, 0x03, 2, (byte)'h', (byte)'i', 0, 0xFF, 0x2F, 0 },
			// Note on, then a running-status note on after a two-byte delta (200 = 81 48), a program
			// change (one data byte), a system exclusive and a note off.
			new byte[] { 0, 0x91, 69, 90, 0x81, 0x48, 72, 80, 0, 0xC1, 48, 0, 0xF0, 2, 0x43, 0xF7, 0x83, 0x60, 0x81, 69, 0, 0, 0xFF, 0x2F, 0 });
		var file = new MidiFile(path);
		Assert.Equal((480, 2), (file.Division, file.Tracks.Length));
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

	// Job 5: the parser reads back a song's export: names, tempo, program and the bar's notes.
	[Fact]
	public void MidiFileReadsBackWhatSongExportWrote()
	{
		var song = new Song("demo");
		var flute = song.AddTrack(Instrument.Flute, 5);
		var section = song.AddSection("A");
		section.AddBar(new MusicalScale(MusicalTone.A, MusicalScaleType.Minor), MusicalDegree.I, 120).SetPattern(flute, new SimpleOctave());
		song.SetOrder(section, 0);
		Directory.CreateDirectory(Root);
		string cwd = Directory.GetCurrentDirectory();
		try
		{
			Directory.SetCurrentDirectory(Root);
			song.Export();
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
		}

		var file = new MidiFile(Path.Combine(Root, "export.mid"));
		Assert.Equal(2, file.Tracks.Length);
		var meta = file.Tracks[0];
		Assert.Equal("demo", Assert.IsType<MetaTextEvent>(meta[0]).Text);
		Assert.Equal(60000000 / 120, meta.OfType<MetaNumberEvent>().Single(e => e.MetaStatus == 0x51).Value);
		Assert.Equal(0x2F, ((MetaEvent)meta.Last()).MetaStatus);

		var notes = file.Tracks[1];
		Assert.Equal("Flute", Assert.IsType<MetaTextEvent>(notes[0]).Text);
		Assert.Equal((0xC0, 0, (int)Instrument.Flute), (notes[1].Command, notes[1].Channel, notes[1].Data1));
		int tick = 0;
		var timed = notes.Select(e => (tick += e.DeltaTime, e)).Where(x => x.e.Channel == 0 && x.e.Command != 0xC0).ToList();
		int a5 = MusicUtils.GetNoteMidiValue(MusicalTone.A, 5);
		Assert.Equal(new[] { (0, 0x90, a5), (0, 0x90, a5 + 12), (4 * file.Division, 0x80, a5), (4 * file.Division, 0x80, a5 + 12) },
			timed.Select(x => (x.Item1, x.e.Command, x.e.Data1)));
	}

	// Job 1: pooled effects with their pitch and volume; a busy or reserved emitter is not reused.
	[Fact]
	public void SoundEffectsPlayOnPooledEmittersFreedWhenTheClipEnds()
	{
		WriteWav("Sounds/beep", 0.5f);
		AudioManager.SFX_Volume = 0.5f;
		var first = AudioManager.Instance.PlaySFX("beep", 1.5f, 0.8f);
		var source = first.GetComponent<AudioSource>();
		Assert.Equal(("beep", 1.5f, 0.4f, true), (source.clip.name, source.pitch, source.volume, source.isPlaying));

		var second = AudioManager.Instance.PlaySFX("beep");
		Assert.NotSame(first, second);
		Frames(1);
		Assert.NotSame(first, AudioManager.Instance.PlaySFX("beep"));
		Frames(2);
		first.SetReserve(true);
		Assert.Same(second, AudioManager.Instance.PlaySFX("beep"));
		first.SetReserve(false);
		Assert.Same(first, AudioManager.Instance.PlaySFX("beep"));
	}

	// Job 1: an entity's effect pans and fades by its normalised screen position, follows it while
	// it plays, and is not played when the entity is off the canvas.
	[Fact]
	public void PositionalEffectPansAndFadesByScreenPosition()
	{
		// The scene loads the sprite bank once for all tests: from the repository's resources.
		Resources.Folder = null;
		var player = StartTests.StartScene(1).FindPlayer(0);
		StartTests.Frames(1);
		Resources.Folder = Root;
		WriteWav("Sounds/step", 0.5f);
		var canvas = player.Canvas;
		var entity = new StartTests.TestEntity();
		entity.Reinit(null, player);
		// Normalised screen (0.25, 0.5): pan -0.5, distance 0.25 from the centre of a 0.7 range.
		entity.x = player.Camera.X + 0.25f * canvas.targetWidth / 16;
		entity.y = player.Camera.Y + 0.5f * canvas.targetHeight / 16;
		AudioManager.SFX_Volume = 0.5f;
		var source = AudioManager.Instance.PlaySFX(entity, "step", 1, 0.8f).GetComponent<AudioSource>();
		Assert.Equal(-0.5f, source.panStereo, 4);
		Assert.Equal((1 - 0.25f / 0.7f) * 0.8f * 0.5f, source.volume, 4);

		entity.x += 0.25f * canvas.targetWidth / 16;
		StartTests.Frames(1);
		Assert.Equal((0f, 0.4f), (source.panStereo, source.volume));

		entity.x = player.Camera.X - 1;
		Assert.Null(AudioManager.Instance.PlaySFX(entity, "step"));
	}

	// Job 2: the first track plays at the music volume; the second fades in through silence over
	// 3 s while the first fades out.
	[Fact]
	public void ChangeBgmCrossfadesThroughSilence()
	{
		WriteWav("Music/day", 1);
		WriteWav("Music/night", 1);
		AudioManager.BGM_Volume = 0.8f;
		AudioManager.Instance.ChangeBGM("day");
		var a = Source("BGMA");
		Frames(1);
		Assert.Equal(0.8f, a.volume);
		AudioManager.Instance.ChangeBGM("night");
		var b = Source("BGMB");
		Assert.Equal(("day", "night", true), (a.clip.name, b.clip.name, b.isPlaying && b.loop));
		var expected = new[] { (1f, 0.4f, 0f), (1.75f, 0f, 0f), (2.5f, 0f, 0.4f), (3.5f, 0f, 0.8f) };
		foreach (var (time, va, vb) in expected)
		{
			Frames((int)((time - Time.time) / 0.25f));
			Assert.Equal(va, a.volume, 4);
			Assert.Equal(vb, b.volume, 4);
		}
	}

	/// <summary>The next quarter second of the manager's output, as Unity's audio thread asks for it.</summary>
	static float[] Output()
	{
		var buffer = new float[2 * AudioSettings.outputSampleRate / 4];
		HostLoop.Broadcast("OnAudioFilterRead", buffer, 2);
		return buffer;
	}

	/// <summary>Frequency of the left channel of consecutive quarter seconds, by its sign changes.</summary>
	static float Frequency(params float[][] blocks)
	{
		var left = blocks.SelectMany(b => b.Where((v, i) => i % 2 == 0)).ToArray();
		return Enumerable.Range(1, left.Length - 1).Count(i => (left[i - 1] < 0) != (left[i] < 0)) / (blocks.Length * 0.25f) / 2;
	}

	// Job 3: a MIDI file through the sequencer and the shipped bank's synthesizer: the notes sound
	// at their pitch and at the times the file's tempo gives, pause with TogglePause and stop with
	// Stop; a single note ends after its duration.
	[Fact]
	public void MidiSongPlaysThroughTheSynthesizerAtThePitchAndTempoOfTheFile()
	{
		// Tempo 1 s per quarter, 480 ticks per quarter, Flute (73): A4 for 1 s, then E5 for 1 s.
		var song = WriteMidi("song.mid", 0, 480, new byte[] { 0, 0xFF, 0x51, 3, 0x0F, 0x42, 0x40, 0, 0xC0, 73,
			0, 0x90, 69, 100, 0x83, 0x60, 0x80, 69, 0, 0, 0x90, 76, 100, 0x83, 0x60, 0x80, 76, 0, 0, 0xFF, 0x2F, 0 });
		Assert.False(new AudioStreamer().PlaySong(song, false));

		Resources.Folder = null;
		var streamer = AudioManager.Instance.Streamer;
		Assert.Equal("Flute", streamer.getProgramNames(0)[73]);
		Assert.True(streamer.PlaySong(song, false));

		// A pause is silent and holds the song where it was.
		var first = Output();
		streamer.TogglePause();
		Assert.All(Output(), v => Assert.Equal(0, v));
		streamer.TogglePause();
		var blocks = new[] { first }.Concat(Enumerable.Range(0, 7).Select(i => Output())).ToArray();
		Assert.True(blocks[0].Max(Math.Abs) > 0.1f);
		Assert.InRange(Frequency(blocks[0], blocks[1]), 438, 442);
		Assert.InRange(Frequency(blocks[5], blocks[6]), 656, 662);

		streamer.Stop();
		Assert.All(Output(), v => Assert.Equal(0, v));

		// 250 ms, then the 0.4 s release of the bank's String Ensemble 1: silent from 0.75 s on.
		streamer.PlayNote(0, 69, 100, 250);
		blocks = Enumerable.Range(0, 4).Select(i => Output()).ToArray();
		Assert.True(blocks[0].Max(Math.Abs) > 0.1f);
		Assert.All(blocks[3], v => Assert.Equal(0, v));

		// Looping starts the song again after its 2 s.
		Assert.True(streamer.PlaySong(song, true));
		blocks = Enumerable.Range(0, 10).Select(i => Output()).ToArray();
		Assert.InRange(Frequency(blocks[9]), 438, 442);
	}

	// Job 4: the bar lasts as long as the longest clip at its transposed pitch; an intensity change
	// blends the volumes over the rest of the bar and switches samples at the next, a fade scales
	// them once per frame, and Stop gives the emitters back.
	[Fact]
	public void DynamicMusicBarsFollowClipsAndTranspositionAndBlendIntensity()
	{
		WriteWav("Sounds/Loops/drums", 4);
		WriteWav("Sounds/Loops/bass", 2);
		WriteWav("Sounds/Loops/bass2", 2);
		AudioManager.BGM_Volume = 0.5f;
		AudioManager.SFX_Volume = 0.25f;
		var levels = new Dictionary<DynamicMusicIntensity, float[]> {
			{ DynamicMusicIntensity.Medium, new[] { 0.6f, 0.4f } }, { DynamicMusicIntensity.Intense, new[] { 1.0f, 0.8f } } };
		var barStarts = new Dictionary<int, float>();
		var music = new DynamicMusic(new Clock());
		TrackControllerDelegate controller = (int track, int bar, DynamicMusicIntensity intensity, ref DynamicMusicTrackParameters p) => {
			if (!barStarts.ContainsKey(bar)) barStarts[bar] = Time.time;
			p.sampleName = track == 0 ? "drums" : intensity == DynamicMusicIntensity.Intense ? "bass2" : "bass";
			p.volume = levels[intensity][track];
		};
		music.AddTrack(true, controller);
		music.AddTrack(false, controller);
		music.SetTransposeCallback(bar => bar == 1 ? 12 : 0);
		music.Play();
		var drums = Source(null, "drums");
		var bass = Source(null, "bass");
		Assert.Equal((0.3f, 0.2f), (drums.volume, bass.volume));

		// 1.5 s into the 4 s bar the blend takes the remaining 2.5 s: halfway at 2.75 s.
		Frames(6, music.Update);
		music.SetIntensity(DynamicMusicIntensity.Intense);
		Frames(5, music.Update);
		Assert.Equal(0.5f * (0.6f + 1.0f) / 2, drums.volume, 4);
		Assert.Equal(0.5f * (0.4f + 0.8f) / 2, bass.volume, 4);

		// Bar 1 is an octave up: pitch 2 halves the bar to 2 s.
		Frames(5, music.Update);
		Assert.Equal(4.0f, barStarts[1]);
		var bass2 = Source(null, "bass2");
		Assert.Equal((2.0f, 2.0f, true), (drums.pitch, bass2.pitch, bass2.isPlaying));
		music.FadeVolume(0.5f);
		Frames(1, music.Update);
		Assert.Equal(1.0f * 0.75f * 0.5f, drums.volume, 4);
		Frames(1, music.Update);
		Assert.Equal(1.0f * 0.5f * 0.5f, drums.volume, 4);
		Frames(6, music.Update);
		Assert.Equal(6.0f, barStarts[2]);
		Assert.Equal((1.0f, 1.0f * 0.5f * 0.5f), (drums.pitch, drums.volume));

		// Once the 4 s and 2 s clips are over, every emitter the loops took is stopped and free.
		music.Stop();
		Frames(17);
		Assert.All(AudioManager.Instance.transform.FindChild("Emitters").Cast<Transform>(),
			e => Assert.True(!e.GetComponent<AudioSource>().isPlaying && e.GetComponent<AudioEmitter>().isFree));
	}
}
