using System;
using System.Collections.Generic;
using System.Linq;
using Lunar.Audio.Midi;
using Lunar.Audio.Midi.Event;
using Lunar.Audio.Synthesis;

namespace Lunar.Audio.Sequencer {
	/// <summary>
	/// Plays a MidiFile into a Synthesizer: LoadMidi merges the tracks and turns ticks into sample
	/// times with the file's tempo map; FillMidiEventQueue queues the channel events due in each
	/// micro-buffer of the next block. CurrentTime and EndTime are in samples.
	/// </summary>
	public class MidiFileSequencer {
		private Synthesizer synth;
		private MidiMessage[] events;
		private int[] times;
		private int index;

		public bool loop;

		public bool IsPlaying { get; private set; }
		public bool IsMidiLoaded { get { return events != null; } }
		public int CurrentTime { get; private set; }
		public int EndTime { get; private set; }

		public MidiFileSequencer(Synthesizer synth) {
			this.synth = synth;
		}

		public void LoadMidi(MidiFile midi) {
			Stop();
			// Absolute ticks per event; OrderBy is stable, so at equal ticks the track order stays.
			var merged = midi.Tracks.SelectMany(track => {
				int tick = 0;
				return track.Select(e => new { tick = tick += e.DeltaTime, e }).ToArray();
			}).OrderBy(x => x.tick).ToArray();

			List<MidiMessage> list = new List<MidiMessage>();
			List<int> at = new List<int>();
			double samplesPerTick = synth.SampleRate * 0.5 / midi.Division, sample = 0;
			int lastTick = 0;
			foreach(var x in merged) {
				sample += (x.tick - lastTick) * samplesPerTick;
				lastTick = x.tick;
				MetaNumberEvent tempo = x.e as MetaNumberEvent;
				if(tempo != null && tempo.MetaStatus == 0x51)
					samplesPerTick = synth.SampleRate * (tempo.Value / 1e6) / midi.Division;
				if(x.e.Channel < 0) continue;
				list.Add(new MidiMessage(0, (byte)x.e.Channel, (byte)x.e.Command, (byte)x.e.Data1, (byte)x.e.Data2));
				at.Add((int)sample);
			}
			events = list.ToArray();
			times = at.ToArray();
			EndTime = (int)sample;
		}

		public void UnloadMidi() {
			Stop();
			events = null;
			times = null;
			EndTime = 0;
		}

		public void Play() {
			if(IsMidiLoaded) IsPlaying = true;
		}

		/// <summary>
		/// Stops and rewinds to the start.
		/// </summary>
		public void Stop() {
			IsPlaying = false;
			CurrentTime = 0;
			index = 0;
		}

		/// <summary>
		/// Nothing mutes a channel, so none is muted.
		/// </summary>
		public bool IsChannelMuted(int channel) {
			return false;
		}

		public void FillMidiEventQueue() {
			if(!IsPlaying) return;
			int size = synth.MicroBufferSize;
			for(int i = 0; i < synth.MicroBufferCount; i++) {
				int limit = CurrentTime + (i + 1) * size;
				for(; index < events.Length && times[index] < limit; index++) {
					synth.midiEventQueue.Enqueue(events[index]);
					synth.midiEventCounts[i]++;
				}
			}
			CurrentTime += size * synth.MicroBufferCount;
			if(index >= events.Length && CurrentTime >= EndTime) {
				if(loop) {
					CurrentTime = 0;
					index = 0;
					synth.NoteOffAll(false);
				} else {
					IsPlaying = false;
				}
			}
		}
	}
}
