using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lunar.Music;
using Lunar.Audio.Core;
using Lunar.Audio.Midi;

namespace Lunar.MIDI {
	/// <summary>
	/// Collects timed MIDI events from patterns and plays them in real time: after Start, each call
	/// to Update (once per frame, by the AudioManager) sends the events that are due to the output.
	/// </summary>
	public class MIDIStreamer {
		/// <summary>
		/// One MIDI message at an absolute time in milliseconds. data holds status | data1 &lt;&lt; 8 |
		/// data2 &lt;&lt; 16, and bytes says how many of its bytes the message uses.
		/// </summary>
		public struct Event {
			public uint timestamp;
			public uint data;
			public int bytes;
		}

		private AudioStreamer output;
		private List<Event> events = new List<Event>();
		private Dictionary<byte,Instrument> programs = new Dictionary<byte,Instrument>();
		private bool playing;
		private float startTime;
		private uint callbackOffset;
		private Action callback;

		/// <summary>
		/// Plays through output's synthesizer; with null the streamer only collects events (Song.Export).
		/// </summary>
		public MIDIStreamer(AudioStreamer output) {
			this.output = output;
		}

		public IEnumerable<Event> Events { get { return events; } }

		/// <summary>
		/// The channel (1 to 16) plays this instrument from its next pattern on.
		/// </summary>
		public void SetInstrument(byte channel, Instrument instrument) {
			programs[channel] = instrument;
		}

		/// <summary>
		/// Adds a note-on at each slot's start and a note-off after its beats (tied followers included)
		/// for every content of the pattern's notes and hits, starting at offset milliseconds. Notes go
		/// to channel (1 to 16), percussion to General MIDI channel 10. The velocity is the content's
		/// volume times volume.
		/// </summary>
		public void PlayPattern(MusicalPattern pattern, byte channel, int bpm, uint offset, float volume) {
			Instrument instrument;
			if(programs.TryGetValue(channel, out instrument)) {
				AddEvent(offset, MIDIEvent_SetInstrument(channel, (byte)instrument), 2);
				programs.Remove(channel);
			}

			float msPerBeat = MusicUtils.BeatDurationInMilisecond(bpm);
			double cursor = offset;
			foreach(MusicalPatternEvent evt in pattern.Events) {
				float beats = MusicUtils.GetBeatsInDuration(evt);
				if(evt.kind != MusicalPatternEvent.Kind.Pause && !evt.tied) {
					bool drum = evt.kind == MusicalPatternEvent.Kind.Percussion;
					uint status = drum ? 9u : (uint)(channel - 1);
					uint start = (uint)Math.Round(cursor);
					uint end = (uint)Math.Round(cursor + beats * msPerBeat);
					foreach(MusicalPatternContent content in evt.Contents) {
						uint note = drum ? (uint)content.percussion : MusicUtils.GetNoteMidiValue(content.tone, content.octave);
						uint velocity = (uint)(content.volume * volume * 127);
						AddEvent(start, 0x90 | status | note << 8 | velocity << 16, 3);
						AddEvent(end, 0x80 | status | note << 8, 3);
					}
				}
				// The cursor moves by the slot's own length: a tied follower keeps its own slot.
				if(evt.next != null && evt.next.tied) beats -= MusicUtils.GetBeatsInDuration(evt.next);
				cursor += beats * msPerBeat;
			}
		}

		/// <summary>
		/// Orders the events by time, keeping the order of adding among equal times except that note-offs
		/// come first, so a note repeated at the same pitch is not cut by its predecessor's end.
		/// </summary>
		public void SortEvents() {
			events = events.OrderBy(e => e.timestamp).ThenBy(e => (e.data & 0xF0) == 0x80 ? 0 : 1).ToList();
		}

		public void ClearEvents() {
			events.Clear();
		}

		/// <summary>
		/// Plays the collected events, their timestamps counted from now; the AudioManager updates
		/// the streamer every frame.
		/// </summary>
		public void Start() {
			SortEvents();
			startTime = Time.time;
			playing = true;
			AudioManager.Instance.AddStreamer(this);
		}

		/// <summary>
		/// Drops the queued events, the callback and the pending instruments, and silences every channel.
		/// </summary>
		public void Stop() {
			playing = false;
			callback = null;
			events.Clear();
			programs.Clear();
			for(uint channel = 0; channel < 16; channel++) {
				Send(new Event() { data = 0xB0 | channel | 123 << 8, bytes = 3 }); // all notes off
			}
		}

		/// <summary>
		/// Calls callback once, when playing reaches offset milliseconds.
		/// </summary>
		public void SetCallback(uint offset, Action callback) {
			callbackOffset = offset;
			this.callback = callback;
		}

		/// <summary>
		/// Sends every event that is due, in time order, then calls the callback when its time has come.
		/// </summary>
		public void Update() {
			if(!playing) return;

			uint now = (uint)((Time.time - startTime) * 1000);
			int due = 0;
			while(due < events.Count && events[due].timestamp <= now) {
				Send(events[due++]);
			}
			events.RemoveRange(0, due);

			if(callback != null && now >= callbackOffset) {
				Action call = callback;
				callback = null;
				call();
			}
		}

		private void AddEvent(uint timestamp, uint data, int bytes) {
			events.Add(new Event() { timestamp = timestamp, data = data, bytes = bytes });
		}

		private void Send(Event evt) {
			if(output == null) return;
			lock(output.lockObj) {
				output.Synth.midiEventQueue.Enqueue(new MidiMessage(0, (byte)(evt.data & 0x0F), (byte)(evt.data & 0xF0), (byte)(evt.data >> 8), (byte)(evt.data >> 16)));
				output.Synth.midiEventCounts[0]++;
			}
		}

		// Encoders of the events Song.Export writes, in the data layout of Event.
		public static uint MIDIEvent_Text(byte type) { return 0xFFu | (uint)type << 8; }
		public static uint MIDIEvent_SetInstrument(byte channel, byte program) { return (0xC0u | (uint)(channel - 1)) | (uint)program << 8; }
		public static uint MIDIEvent_Tempo() { return 0xFFu | 0x51u << 8 | 0x03u << 16; }
		public static uint MIDIEvent_TimeSignature() { return 0xFFu | 0x58u << 8 | 0x04u << 16; }
		public static uint MIDIEvent_EndOfTrack() { return 0xFFu | 0x2Fu << 8; }
	}
}
