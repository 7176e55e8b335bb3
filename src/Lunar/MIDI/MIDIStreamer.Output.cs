using Lunar.Audio.Core;
using Lunar.Audio.Midi;

namespace Lunar.MIDI {
	/// <summary>
	/// The output side of MIDIStreamer: due events go to the AudioStreamer's synthesizer.
	/// </summary>
	public partial class MIDIStreamer {
		private AudioStreamer output;

		/// <summary>
		/// Plays through output; with null the streamer only collects events (Song.Export).
		/// </summary>
		public MIDIStreamer(AudioStreamer output) {
			this.output = output;
		}

		partial void Send(Event evt) {
			if(output == null) return;
			lock(output.lockObj) {
				output.Synth.midiEventQueue.Enqueue(new MidiMessage(0, (byte)(evt.data & 0x0F), (byte)(evt.data & 0xF0), (byte)(evt.data >> 8), (byte)(evt.data >> 16)));
				output.Synth.midiEventCounts[0]++;
			}
		}
	}
}
