using Lunar.Audio.Midi.Event;

namespace Lunar.Audio.Midi {
    /// <summary>
    /// A channel message built from its channel and command, as queued for the synthesizer.
    /// </summary>
    public class MidiMessage : MidiEvent {
        public MidiMessage(int delta, byte channel, byte command, byte data1, byte data2) : base(delta, (byte)(command | channel), data1, data2) { }
    }
}
