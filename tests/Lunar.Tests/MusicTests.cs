/*
 * Checks the music library from scale degrees up to real playback: chords and note numbers, bar
 * generation by every generator marked with PatternAttribute, run counting across the bars of a
 * song, and a song streamed as MIDI into a synthesizer driven by host frames. The helpers build
 * one bar from a generator at a chosen octave and bar index, turn a pattern into MIDI numbers per
 * sounding slot, and list a scale's seven tones. The playback test relies on call order: Play
 * fills the streamer's queue once, then each frame advances time, and the test watches the queue
 * drain in timestamp order until it refills at the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lunar.Audio.Core;
using Lunar.MIDI;
using Lunar.Music;
using UnityEngine;
using Xunit;
using static Lunar.Music.MusicalTone;

namespace Lunar.Tests
{
	public class MusicTests
	{
		static MusicalPatternGenerator.BarChange Change(int index)
		{
			// Indices 0 to 3 form one four-bar phrase: only bar 0 is marked started and only bar 3
			// finished, so index 3 is the bar where a generator can play its closing variant.
			return new MusicalPatternGenerator.BarChange { index = index, started = index == 0, finished = index % 4 == 3 };
		}

		static MusicalPattern Bar(MusicalPatternGenerator generator, MusicalScale key, MusicalDegree chord, int octave, int index = 0)
		{
			// The octave is a field on the generator, so it must be set before Generate for the
			// pattern to use it.
			generator.octave = octave;
			return generator.Generate(key, chord, Change(index));
		}

		// The MIDI notes of every sounding slot, one list per slot, in slot order.
		static List<int[]> Notes(MusicalPattern pattern)
		{
			// Pauses are dropped, so slot positions here count only sounding events. A percussion
			// slot yields its drum number and a note yields GetNoteMidiValue, which gives 48 for C
			// in octave 4.
			return pattern.Events.Where(e => e.kind != MusicalPatternEvent.Kind.Pause).Select(e => e.Contents.Select(c =>
				e.kind == MusicalPatternEvent.Kind.Percussion ? (int)c.percussion : MusicUtils.GetNoteMidiValue(c.tone, c.octave)).ToArray()).ToList();
		}

		static MusicalTone[] Degrees(MusicalScale scale)
		{
			return Enumerable.Range(0, 7).Select(d => scale.GetToneFromDegree((MusicalDegree)d)).ToArray();
		}

		[Fact]
		public void ScalesChordsAndNoteNumbers()
		{
			var aMinor = new MusicalScale(A, MusicalScaleType.Minor);
			Assert.Equal("Am", aMinor.ToString());
			Assert.Equal(new[] { A, B, C, D, E, F, G }, Degrees(aMinor));
			Assert.Equal(new[] { D, F, A }, aMinor.GetChordFromDegree(MusicalDegree.IV).Tones);
			Assert.Equal(new[] { G, B, D }, aMinor.GetChordFromDegree(MusicalDegree.VII).Tones);
			// The harmonic minor differs from the natural minor above only in its seventh degree,
			// G raised to G sharp.
			Assert.Equal(new[] { A, B, C, D, E, F, GSharp }, Degrees(new MusicalScale(A, MusicalScaleType.HarmonicMinor)));
			Assert.Equal(48, MusicUtils.GetNoteMidiValue(C, 4));
		}

		[Fact]
		public void EveryGeneratorMakesABarInItsKey()
		{
			// Generators are found by reflection, so a new generator class is tested as soon as it
			// carries the attribute; Activator.CreateInstance needs each one to have a
			// parameterless constructor.
			var generators = typeof(MusicalPatternGenerator).Assembly.GetTypes()
				.Where(t => t.IsDefined(typeof(PatternAttribute), false)).ToList();
			foreach(var key in new[] { new MusicalScale(C, MusicalScaleType.Major), new MusicalScale(E, MusicalScaleType.HarmonicMinor) }) {
				var inKey = Degrees(key);
				foreach(var type in generators) {
					for(int chord = 0; chord < 7; chord++) {
						for(int index = 0; index < 4; index++) {
							var pattern = Bar((MusicalPatternGenerator)Activator.CreateInstance(type), key, (MusicalDegree)chord, 3, index);
							// A tied event's length is subtracted when the next event is a tie, so
							// a note held across two slots is not counted twice; the range around
							// 4 leaves room for rounding in the durations.
							float beats = pattern.Events.Sum(e => MusicUtils.GetBeatsInDuration(e) - (e.next != null && e.next.tied ? MusicUtils.GetBeatsInDuration(e.next) : 0));
							Assert.InRange(beats, 3.8f, 4.51f);
							var contents = pattern.Events.Where(e => e.kind != MusicalPatternEvent.Kind.Pause).SelectMany(e => e.Contents.Select(c => (e.kind, c))).ToList();
							Assert.NotEmpty(contents);
							foreach(var (kind, c) in contents) {
								// Notes must use only the key's seven tones, so in E harmonic
								// minor a chord tone outside the scale would fail; drum numbers
								// must lie in the General MIDI percussion range 35 to 81.
								if(kind == MusicalPatternEvent.Kind.Note) Assert.Contains(c.tone, inKey);
								else Assert.InRange((int)c.percussion, 35, 81);
								Assert.InRange(c.volume, 0.75f, 0.8f);
							}
						}
					}
				}
			}

			var cMajor = new MusicalScale(C, MusicalScaleType.Major);
			// The C major triad at octave 4 rising is C E G C, that is 48, 52, 55 and 60, played
			// twice over eight slots. Descending, each tone drops below the last: C 48, E 40, G
			// 31, C 24.
			Assert.Equal(new[] { 48, 52, 55, 60, 48, 52, 55, 60 }, Notes(Bar(new SimpleArpeggio(), cMajor, MusicalDegree.I, 4)).Select(n => n.Single()));
			Assert.Equal(new[] { 48, 40, 31, 24, 48, 40, 31, 24 }, Notes(Bar(new SimpleArpeggio { ascending = false }, cMajor, MusicalDegree.I, 4)).Select(n => n.Single()));
			Assert.Equal(new[] { 50, 55, 55, 50, 55, 55, 52, 55 }, Notes(Bar(new RoarRiff(), cMajor, MusicalDegree.V, 4)).Select(n => n.Single()));
			// G B D rising: the D goes up an octave above the B.
			Assert.Equal(new[] { 43, 47, 50 }, Notes(Bar(new SimpleBass(), cMajor, MusicalDegree.V, 3)).Select(n => n.Single()));
			// The octave generator sounds both notes in one slot: the root at 48 and the same tone
			// an octave up at 60.
			Assert.Equal(new[] { 48, 60 }, Notes(Bar(new SimpleOctave(), cMajor, MusicalDegree.I, 4)).Single());
		}

		static bool Crash(MusicalPattern pattern)
		{
			// A bar counts as crashing when its very first slot holds CrashCymbal2.
			return pattern.GetEvent(0).Contents.Any(c => c.percussion == Percussion.CrashCymbal2);
		}

		// Keeps whether its last bar was told of a chord change.
		class ChordWatch : MusicalPatternGenerator
		{
			/// <summary>
			/// Holds chordChanged from the most recent Generate call; the returned whole-note
			/// pattern is empty because only the flag is checked.
			/// </summary>
			public bool changed;

			public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
			{
				changed = change.chordChanged;
				return new MusicalPattern(NoteDuration.Whole);
			}
		}

		[Fact]
		public void RunsOfAGeneratorAreCountedAcrossBars()
		{
			var song = new Song("runs");
			var piano = song.AddTrack(Instrument.AcousticGrandPiano, 4);
			var drums = song.AddPercussionTrack();
			var section = song.AddSection("A");
			var key = new MusicalScale(C, MusicalScaleType.Major);
			var bars = new List<MusicBar>();
			for(int i = 0; i < 7; i++) {
				var bar = section.AddBar(key, (MusicalDegree)i);
				bar.SetPattern(piano, new SimpleOctave());
				bar.SetPattern(drums, i == 5 ? new BandStyles.RammsteinParisBeat() : new RoarBeat());
				bars.Add(bar);
			}
			var beats = bars.Select(b => b.Generate()[drums]).ToList();
			// RoarBeat opens a run with a crash and plays its fill (10 slots) on the run's fourth bar.
			Assert.Equal(new[] { true, false, false, false, false, true, true }, beats.Select(Crash));
			// Each bar has 8 slots except the run's fourth bar, index 3, which has 10 for its
			// fill.
			Assert.Equal(new[] { 8, 8, 8, 10, 8 }, beats.Take(5).Select(p => p.EventCount));
			Assert.Equal(Enumerable.Repeat((int)Percussion.AcousticSnare, 4), Notes(beats[3]).Skip(6).Select(n => n.Single()));
			// Each bar keeps its own chord: bar 4 (chord V) plays G.
			Assert.Equal(new[] { 55, 67 }, Notes(bars[4].Generate()[piano]).Single());

			// A new chord in the same key is a chord change; the same chord in a key built anew is not.
			var watch = new ChordWatch();
			var watched = song.AddTrack(Instrument.AcousticGrandPiano, 4);
			var last = section.AddBar(new MusicalScale(C, MusicalScaleType.Major), MusicalDegree.VII);
			bool Changed(MusicBar bar) { bar.SetPattern(watched, watch); bar.Generate(); return watch.changed; }
			Assert.Equal((true, false), (Changed(bars[1]), Changed(last)));

			piano.active = false;
			// A track with active set to false is left out of the dictionary that Generate
			// returns.
			Assert.False(bars[0].Generate().ContainsKey(piano));
		}

		[Fact]
		public void PlayingASongSendsEventsInTimeOrder()
		{
			var song = new Song();
			var bass = song.AddTrack(Instrument.ElectricBassFinger, 2);
			var drums = song.AddPercussionTrack();
			var key = new MusicalScale(E, MusicalScaleType.Minor);
			var a = song.AddSection("A");
			var b = song.AddSection("B");
			// The second bar passes no tempo and the offsets below show it plays at the first
			// bar's 120; the third bar switches to 90.
			foreach(var bar in new[] { a.AddBar(key, MusicalDegree.I, 120), a.AddBar(key, MusicalDegree.VI), b.AddBar(key, MusicalDegree.V, 90) }) {
				bar.SetPattern(bass, new BandStyles.RammsteinIchWillBass());
				bar.SetPattern(drums, new RoarBeat());
			}
			song.SetOrder(a, 0);
			song.SetOrder(b, 1);

			var output = new AudioStreamer();
			// The synthesizer needs a sound bank loaded from the Banks resources before it can
			// play.
			output.LoadBank(Resources.LoadAll<TextAsset>("Banks")[0]);
			var streamer = new MIDIStreamer(output);
			song.Play(streamer);
			// Two bars of 4 × 500 ms, then one bar of 4 × 666 ms.
			Assert.Equal(new[] { (0u, 4000u), (4000u, 6664u) }, song.Order.Select(o => (o.offset.start, o.offset.end)));
			var queued = streamer.Events.ToList();
			int count = queued.Count;
			// The bass is the bar's first track: channel 1, status nibble 0.
			Assert.Equal((0u, 0xC0u | (uint)Instrument.ElectricBassFinger << 8), (queued[0].timestamp, queued[0].data));
			// Exactly three program changes with channel nibble 0 reach the queue across the whole
			// song.
			Assert.Equal(3, queued.Count(e => (e.data & 0xFF) == 0xC0));
			Assert.All(queued, e => Assert.True(e.timestamp <= 6664));
			for(int i = 1; i < count; i++) {
				Assert.True(queued[i - 1].timestamp <= queued[i].timestamp);
				// A note-off goes before a note-on at the same time (the bass repeats its root).
				if(queued[i - 1].timestamp == queued[i].timestamp) Assert.False((queued[i - 1].data & 0xF0) == 0x90 && (queued[i].data & 0xF0) == 0x80);
			}

			// Reading audio before any frame sends nothing: the synthesizer's event queue stays
			// empty until frames move time on.
			var buffer = new float[9600];
			output.Read(buffer, 2);
			Assert.Empty(output.Synth.midiEventQueue);
			float start = Time.time;
			int left = count, loud = 0;
			bool looped = false;
			// The frames alone play the song: the engine updates the started streamer.
			for(int frame = 0; frame < 70 && !looped; frame++) {
				HostLoop.Frame(0.1f);
				var rest = streamer.Events.ToList();
				looped = rest.Count > left;
				if(looped) break;
				uint now = (uint)((Time.time - start) * 1000);
				// What reached the synthesizer is the next part of the queue, up to the current time.
				var sent = queued.Skip(count - left).Take(left - rest.Count).ToList();
				Assert.Equal(queued.Skip(count - rest.Count), rest);
				Assert.All(sent, e => Assert.True(e.timestamp <= now));
				Assert.All(rest, e => Assert.True(e.timestamp > now));
				// The synthesizer's event is packed back into the streamer's format, command and
				// channel in the low byte, then Data1 and Data2, so both sides must match exactly.
				Assert.Equal(sent.Select(e => e.data), output.Synth.midiEventQueue.Select(m => (uint)(m.Command | m.Channel | m.Data1 << 8 | m.Data2 << 16)));
				output.Read(buffer, 2);
				if(buffer.Any(x => Math.Abs(x) > 0.01f)) loud++;
				left = rest.Count;
			}
			// At the end offset the loop queues the song again.
			Assert.True(looped);
			// The loop must follow the 6.664 s end offset within about one frame and a little
			// jitter.
			Assert.InRange(Time.time - start, 6.66f, 6.8f);
			Assert.Equal(count, streamer.Events.Count());
			Assert.True(loud > 60);

			// Stop clears whatever was still queued.
			streamer.Stop();
			Assert.Empty(streamer.Events);
		}
	}
}
