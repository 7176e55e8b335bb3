/*
 * Renders synthesizer audio into the buffer that Unity's audio filter callback passes in. A MIDI
 * file sequencer and the note events queued by PlayNote feed the synthesizer, whose output
 * accumulates in a circular buffer until one callback's worth is ready. The state field gates
 * this: Paused leaves the callback buffer untouched, while Stop silences the synthesizer, resets
 * its controls and programs, and empties the buffer. lockObj serializes the render loop in Read
 * against Stop and additions to the note-off list.
 */
using Lunar.Audio.Midi;
using Lunar.Audio.Synthesis;
using Lunar.Audio.Sequencer;
using Lunar.Audio.Bank;
using Lunar.Audio.Bank.Patches;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Lunar.Audio.Core {
	public sealed class AudioStreamer {
		public enum PlayerState { Stopped, Paused, Playing }

		public delegate void UpdateTime(int current, int max, int voices);

		public event UpdateTime TimeUpdate;

		private Synthesizer synth;
		private MidiFileSequencer mseq;
		private PlayerState state;

		private CircularBuffer circularBuffer;
		private float[] sbuff;

		/// <summary>
		/// Samples rendered so far, and the note-offs of PlayNote, each due at a rendered sample.
		/// </summary>
		private long rendered;
		private List<KeyValuePair<long, MidiMessage>> noteOffs = new List<KeyValuePair<long, MidiMessage>>();

		public volatile object lockObj = new object();

		public AudioStreamer() {
			int latency = 3;

			int blength = 100;
			synth = new Synthesizer(AudioSettings.outputSampleRate, 2, AudioSettings.outputSampleRate / blength, latency, 100);

			mseq = new MidiFileSequencer(synth);

			//Set master volume to a more reasonable level
			synth.MasterVolume = 1.5F;

			// The buffer is sized from a 16-bit frame: 2 channels × 2 bytes = 4. At 48000 Hz that
			// gives wbytes = 192000. With a RawBufferSize of 1920, nsec = ceil(384000/1920) = 200,
			// so blockSize = 384000 floats. The capacity is always a whole number of RawBufferSize
			// blocks.
			int nchannels = synth.AudioChannels;
			int bits = 16; //Number of bits per sample
			short framesize = (short)(nchannels * (bits / 8));
			int wbytes = synth.SampleRate * framesize;    // full second
			int nsec = (int)Math.Ceiling(2.0 * wbytes / synth.RawBufferSize);

			//compute buffer size = (2 seconds) * wbytes rounded up to nearest bufferSize
			int blockSize = nsec * synth.RawBufferSize;
			circularBuffer = new CircularBuffer(blockSize);
			sbuff = new float[synth.RawBufferSize / synth.AudioChannels];
			state = PlayerState.Stopped;
		}

		public PatchBank Bank {
			get {
				return synth.SoundBank;
			}
		}

		public Synthesizer Synth {
			get {
				return synth;
			}
		}

		public void LoadBank(string bankfile) {
			Stop();

			synth.LoadBank(bankfile);
		}

		public void LoadBank(TextAsset bankData) {
			Stop();

			synth.LoadBank(bankData);
		}

		public bool SongLoaded() {
			return mseq.IsMidiLoaded;
		}

		public bool BankLoaded() {
			return synth.SoundBank != null;
		}

		public bool SequencerStarted() {
			return mseq.IsPlaying;
		}

		public void UnloadSong() {
			if(!mseq.IsPlaying)
				mseq.UnloadMidi();
		}

		/// <summary>
		/// Stop runs before the Enabled and volume checks, so a song already playing is stopped
		/// even when this returns false.
		/// </summary>
		public bool PlaySong(string fileName, bool loop) {
			if(synth.SoundBank == null) return false;

			Stop();

			if(AudioManager.Enabled == false || AudioManager.BGM_Volume <= 0.0f)
				return false;

			mseq.LoadMidi(new MidiFile(fileName));
			mseq.loop = loop;
			mseq.Play();
			Play();

			return true;
		}

		/// <summary>
		/// State becomes Playing even with no song loaded, which lets Read render notes sent
		/// through PlayNote.
		/// </summary>
		public void Play() {
			if(synth.SoundBank == null) return;

			if(mseq.IsMidiLoaded && !mseq.IsPlaying)
				mseq.Play();

			state = PlayerState.Playing;
		}

		/// <summary>
		/// Holding the lock keeps the audio thread out of the middle of a render. The final Reset
		/// discards samples rendered before the stop, so they are not played afterwards.
		/// </summary>
		public void Stop() {
			if(state != PlayerState.Stopped) {
				lock(lockObj) {
					mseq.Stop();

					synth.NoteOffAll(true);
					synth.ResetSynthControls();

					synth.ResetPrograms();

					state = PlayerState.Stopped;
					Reset();
				}
			}
		}

		/// <summary>
		/// A Stopped player is left unchanged; only Playing and Paused swap.
		/// </summary>
		public void TogglePause() {
			if(state == PlayerState.Playing) {
				state = PlayerState.Paused;
			} else if(state == PlayerState.Paused) {
				state = PlayerState.Playing;
			}
		}

		public bool isMuted(int channel) {
			return mseq.IsChannelMuted(channel);
		}

		public bool isHoldDown(int channel) {
			return synth.GetChannelHoldPedalStatus(channel);
		}

		public string getProgramName(int channel) {
			return synth.GetProgramName(channel);
		}

		/**
         * @brief   Gets the names of programs of a bank
         * @param	bankNumber Bank
         * @return	Program names
         */
		public string[] getProgramNames(int bankNumber) {
			// One slot is filled for each of the 128 program numbers. Slots with no patch in the
			// bank hold the text "Null".
			string[] s = new string[128];

			for(int x = 0; x < s.Length; x++) {
				Patch p = synth.SoundBank.GetPatch(bankNumber, x);
				if(p == null) {
					s[x] = "Null";
				} else {
					s[x] = p.Name;
				}
			}

			return s;
		}

		public void Close() {
			Stop();
			synth.UnloadBank();
			mseq.UnloadMidi();
		}

		/// <summary>
		/// Stops playback and unloads the bank and song
		/// </summary>
		public void Dispose() {
			Close();
		}

		private void AddMidiEvent(MidiMessage midiMsg) {
			synth.midiEventQueue.Enqueue(midiMsg);
			synth.midiEventCounts[0]++;
		}

		/// <summary>
		/// This sends a program change (0xC0) to program 48, then a note-on (0x90), and schedules a
		/// note-off (0x80) in samples. For example, 500 ms at 48000 Hz gives a note-off 24000
		/// samples past rendered. Casting to long before multiplying keeps long durations from
		/// overflowing int.
		/// </summary>
		public void PlayNote(byte channel, byte pitch, byte velocity, int duration) {
			//Set instrument to 48 and play note
			AddMidiEvent(new MidiMessage(0, channel, (byte)0xC0, 48, 0));
			AddMidiEvent(new MidiMessage(0, channel, (byte)0x90, pitch, velocity));
			lock(lockObj)
				noteOffs.Add(new KeyValuePair<long, MidiMessage>(rendered + (long)duration * synth.SampleRate / 1000, new MidiMessage(0, channel, (byte)0x80, pitch, 0)));
		}

		public void OnAudioFilterRead(float[] data, int channels) {
			Read(data, channels);
		}

		public void Read(float[] buffer, int channels) {
			// While paused nothing is rendered or advanced, and the buffer passes through unchanged.
			if(state == PlayerState.Paused)
				return;

			int nbuffer = buffer.Length;
			// Blocks are rendered until the buffer holds a full callback. Each pass pulls
			// sequencer events, queues every note-off that is due, renders one block and advances
			// rendered. Note-offs therefore land on block boundaries rather than on exact samples.
			// The Stopped state still renders here.
			while(circularBuffer.Count < nbuffer) {
				lock(lockObj) {
					mseq.FillMidiEventQueue();
					foreach(KeyValuePair<long, MidiMessage> off in noteOffs.FindAll(n => n.Key <= rendered))
						AddMidiEvent(off.Value);
					noteOffs.RemoveAll(n => n.Key <= rendered);
					synth.GetNext(circularBuffer);
					rendered += synth.MicroBufferSize * synth.MicroBufferCount;
				}
			}

			// Reported once per callback, after rendering.
			if(TimeUpdate != null)
				TimeUpdate(mseq.CurrentTime, mseq.EndTime, synth.ActiveVoices);

			circularBuffer.Read(buffer);
		}

		public void Reset() {
			circularBuffer.Reset();
		}
	}
}
