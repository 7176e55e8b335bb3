/*
 * Renders MIDI channel messages into interleaved float samples, one block per GetNext call. For
 * each micro-buffer, GetNext first applies the number of queued messages that midiEventCounts
 * gives for that slot, then adds every active voice into raw. The block is then scaled by
 * MasterVolume, clamped to -1..1 and written to the ring. Process writes the per-channel
 * controller arrays and Render reads them. A sequencer must fill midiEventQueue and
 * midiEventCounts together before each call.
 */
using System;
using System.Collections.Generic;
using Lunar.Audio.Bank;
using Lunar.Audio.Bank.Patches;
using Lunar.Audio.Core;
using Lunar.Audio.Midi;
using UnityEngine;

namespace Lunar.Audio.Synthesis {
	/// <summary>
	/// A small oscillator synthesizer: each voice plays its patch's waveform through a linear ADSR
	/// envelope, with the channel's program, volume, expression, pan, pitch bend and hold pedal.
	/// GetNext renders bufferCount micro-buffers of bufferSize frames; before each one it applies
	/// midiEventCounts[i] messages from midiEventQueue.
	/// </summary>
	public class Synthesizer {
		/// <summary>
		/// time counts seconds from note-on. After release, releaseTime counts from 0 and the fade
		/// starts at releaseLevel. held marks a key that was let go while the pedal was down. age
		/// orders voices by start so the oldest can be taken.
		/// </summary>
		private class Voice {
			public bool active, released, held;
			public int channel, note, age;
			public Patch patch;
			public float velocity, phase, time, releaseTime, releaseLevel;
		}

		private const int Channels = 16;
		/// <summary>
		/// Channel 9 (the tenth) takes its patch from bank 128 by note number instead of by
		/// program.
		/// </summary>
		private const int DrumChannel = 9;

		private int bufferSize, bufferCount;
		private float[] raw;
		private Voice[] voices;
		private int ageCounter;
		/// <summary>
		/// Xorshift state for the Noise waveform, shared by all voices and kept across blocks.
		/// </summary>
		private uint noise = 0x12345678;

		private int[] program = new int[Channels];
		private float[] volume = new float[Channels];
		private float[] expression = new float[Channels];
		private float[] pan = new float[Channels];
		private float[] bend = new float[Channels];
		private bool[] hold = new bool[Channels];

		public Queue<MidiMessage> midiEventQueue = new Queue<MidiMessage>();
		public int[] midiEventCounts;

		public float MasterVolume = 1.0f;

		public int SampleRate { get; private set; }
		public int AudioChannels { get; private set; }
		public int MicroBufferSize { get { return bufferSize; } }
		public int MicroBufferCount { get { return bufferCount; } }
		public int RawBufferSize { get { return raw.Length; } }
		public PatchBank SoundBank { get; private set; }

		public int ActiveVoices {
			get {
				int n = 0;
				foreach(Voice v in voices)
					if(v.active) n++;
				return n;
			}
		}

		public Synthesizer(int sampleRate, int audioChannels, int bufferSize, int bufferCount, int polyphony) {
			SampleRate = sampleRate;
			AudioChannels = audioChannels;
			this.bufferSize = bufferSize;
			this.bufferCount = bufferCount;
			// Holds one block: bufferSize frames per micro-buffer times bufferCount micro-buffers,
			// interleaved by channel. For example, 64 × 8 × 2 = 1024 floats.
			raw = new float[bufferSize * bufferCount * audioChannels];
			midiEventCounts = new int[bufferCount];
			voices = new Voice[polyphony];
			for(int i = 0; i < polyphony; i++)
				voices[i] = new Voice();
			ResetSynthControls();
		}

		public void LoadBank(string path) {
			SoundBank = new PatchBank(path);
		}

		public void LoadBank(TextAsset bank) {
			SoundBank = new PatchBank(bank);
		}

		public void UnloadBank() {
			NoteOffAll(true);
			SoundBank = null;
		}

		/// <summary>
		/// Immediate silences voices at once. Otherwise each sounding voice starts its release
		/// fade, and Release skips voices that are inactive or already released.
		/// </summary>
		public void NoteOffAll(bool immediate) {
			foreach(Voice v in voices) {
				if(immediate) v.active = false;
				else Release(v);
			}
		}

		public void ResetSynthControls() {
			for(int ch = 0; ch < Channels; ch++)
				ResetControls(ch);
		}

		public void ResetPrograms() {
			Array.Clear(program, 0, Channels);
		}

		public bool GetChannelHoldPedalStatus(int channel) {
			return hold[channel];
		}

		public string GetProgramName(int channel) {
			Patch p = SoundBank == null ? null : SoundBank.GetPatch(channel == DrumChannel ? 128 : 0, program[channel]);
			return p == null ? "Null" : p.Name;
		}

		private void ResetControls(int ch) {
			// Volume defaults to 100/127 ≈ 0.787 and pan to 0.5, the centre.
			volume[ch] = 100 / 127.0f;
			expression[ch] = 1.0f;
			pan[ch] = 0.5f;
			bend[ch] = 0.0f;
			hold[ch] = false;
		}

		private void Release(Voice v) {
			if(!v.active || v.released) return;
			// The current level is captured before released is set, so the release ramp starts
			// from it instead of jumping.
			v.releaseLevel = Envelope(v);
			v.released = true;
			v.held = false;
			v.releaseTime = 0.0f;
		}

		private void NoteOn(int ch, int note, int velocity) {
			Patch patch = SoundBank == null ? null : SoundBank.GetPatch(ch == DrumChannel ? 128 : 0, ch == DrumChannel ? note : program[ch]);
			if(patch == null) return;
			Voice v = null;
			// The first inactive voice wins. When all voices are active, the one with the lowest
			// age, the earliest started, is taken over.
			foreach(Voice candidate in voices) {
				if(!candidate.active) { v = candidate; break; }
				if(v == null || candidate.age < v.age) v = candidate;
			}
			v.active = true;
			v.released = v.held = false;
			v.channel = ch;
			v.note = note;
			v.patch = patch;
			v.velocity = velocity / 127.0f;
			v.phase = v.time = 0.0f;
			v.age = ageCounter++;
		}

		private void NoteOff(int ch, int note) {
			foreach(Voice v in voices) {
				if(!v.active || v.released || v.channel != ch || v.note != note) continue;
				// With the pedal down, key-up only marks the voice held, and it keeps sounding
				// until the pedal lifts.
				if(hold[ch]) v.held = true;
				else Release(v);
			}
		}

		private void Process(MidiMessage m) {
			int ch = m.Channel;
			switch(m.Command) {
			case 0x90:
				// Note-on with velocity 0 counts as note-off.
				if(m.Data2 > 0) NoteOn(ch, m.Data1, m.Data2);
				else NoteOff(ch, m.Data1);
				break;
			case 0x80:
				NoteOff(ch, m.Data1);
				break;
			case 0xC0:
				program[ch] = m.Data1;
				break;
			case 0xE0:
				// 14-bit value with Data2 as the high bits. 8192 is the centre; dividing by 4096
				// gives ±2 semitones, so 7F 7F gives 16383 → +1.9998.
				bend[ch] = ((m.Data2 << 7 | m.Data1) - 8192) / 4096.0f;
				break;
			case 0xB0:
				switch(m.Data1) {
				case 7: volume[ch] = m.Data2 / 127.0f; break;
				case 10: pan[ch] = m.Data2 / 127.0f; break;
				case 11: expression[ch] = m.Data2 / 127.0f; break;
				case 64:
					// The pedal is down at 64 or more; lifting it releases every held voice on the
					// channel.
					hold[ch] = m.Data2 >= 64;
					if(!hold[ch])
						foreach(Voice v in voices)
							if(v.held && v.channel == ch) Release(v);
					break;
				case 121: ResetControls(ch); break;
				case 123:
					foreach(Voice v in voices)
						if(v.channel == ch) Release(v);
					break;
				}
				break;
			}
		}

		private static float Envelope(Voice v) {
			Patch p = v.patch;
			// Linear ramp from 0 to 1 over Attack, then down to Sustain over Decay, then Sustain.
			// For example, Attack 0.1, Decay 0.2, Sustain 0.5 at t = 0.2 gives 1 − 0.5 × 0.1/0.2 =
			// 0.75.
			if(v.time < p.Attack) return v.time / p.Attack;
			if(v.time < p.Attack + p.Decay) return 1.0f - (1.0f - p.Sustain) * (v.time - p.Attack) / p.Decay;
			return p.Sustain;
		}

		private float Oscillator(Waveform w, float phase) {
			switch(w) {
			case Waveform.Square: return phase < 0.5f ? 1.0f : -1.0f;
			case Waveform.Saw: return 2.0f * phase - 1.0f;
			case Waveform.Triangle: return 4.0f * Math.Abs(phase - 0.5f) - 1.0f;
			case Waveform.Noise:
				// Each call advances the shared state, so noise voices draw from one stream; phase
				// is not used.
				noise ^= noise << 13; noise ^= noise >> 17; noise ^= noise << 5;
				return noise / (float)uint.MaxValue * 2.0f - 1.0f;
			default: return (float)Math.Sin(2.0 * Math.PI * phase);
			}
		}

		private void Render(Voice v, int offset) {
			Patch p = v.patch;
			float dt = 1.0f / SampleRate;
			// Equal temperament with note 69 at 440 Hz, so note 81 gives 880 Hz. A patch with Key
			// ≥ 0 sounds that key for every note.
			float freq = 440.0f * (float)Math.Pow(2.0, ((p.Key >= 0 ? p.Key : v.note) - 69 + bend[v.channel]) / 12.0);
			float amp = v.velocity * p.Gain * volume[v.channel] * expression[v.channel];
			// At pan 0.5 both sides are at full level; pan 0 gives left 1 and right 0.
			float left = Math.Min(1.0f, 2.0f * (1.0f - pan[v.channel])), right = Math.Min(1.0f, 2.0f * pan[v.channel]);
			for(int i = 0; i < bufferSize; i++) {
				float env;
				if(v.released) {
					// Linear fade from releaseLevel to 0 over Release seconds.
					env = v.releaseTime >= p.Release ? 0.0f : v.releaseLevel * (1.0f - v.releaseTime / p.Release);
					v.releaseTime += dt;
				} else {
					env = Envelope(v);
				}
				// The voice is freed when silent during release, or after attack and decay, which
				// ends Sustain-0 patches. The time test keeps the level 0 at note start from
				// freeing the voice.
				if(env <= 0.0f && (v.released || v.time > p.Attack + p.Decay)) {
					v.active = false;
					return;
				}
				float s = Oscillator(p.Waveform, v.phase) * env * amp;
				v.phase += freq * dt;
				// Wraps phase into [0,1), the range Oscillator expects.
				v.phase -= (float)Math.Floor(v.phase);
				v.time += dt;
				// Mono writes one slot; otherwise only the first two interleaved channels get left
				// and right.
				int o = offset + i * AudioChannels;
				if(AudioChannels == 1) {
					raw[o] += s;
				} else {
					raw[o] += s * left;
					raw[o + 1] += s * right;
				}
			}
		}

		/// <summary>
		/// Renders one block (all micro-buffers) and writes it to the ring.
		/// </summary>
		public void GetNext(CircularBuffer buffer) {
			// Voices add into raw, so it must start at zero.
			Array.Clear(raw, 0, raw.Length);
			for(int i = 0; i < bufferCount; i++) {
				// Events take effect only at micro-buffer boundaries. Resetting the count keeps it
				// from being applied again next block.
				for(int k = 0; k < midiEventCounts[i] && midiEventQueue.Count > 0; k++)
					Process(midiEventQueue.Dequeue());
				midiEventCounts[i] = 0;
				foreach(Voice v in voices)
					if(v.active) Render(v, i * bufferSize * AudioChannels);
			}
			for(int i = 0; i < raw.Length; i++)
				raw[i] = Math.Max(-1.0f, Math.Min(1.0f, raw[i] * MasterVolume));
			buffer.Write(raw);
		}
	}
}
