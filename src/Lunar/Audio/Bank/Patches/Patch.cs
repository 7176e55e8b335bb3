namespace Lunar.Audio.Bank.Patches {
	public enum Waveform { Sine, Square, Saw, Triangle, Noise }

	/// <summary>
	/// One instrument of the synthesizer: an oscillator waveform and its envelope. Times are in
	/// seconds, Sustain is the level held while the key is down. Key, when not -1, is the note the
	/// patch always sounds (drums).
	/// </summary>
	public class Patch {
		public string Name;
		public Waveform Waveform;
		public float Attack, Decay, Sustain, Release;
		public float Gain = 1.0f;
		public int Key = -1;
	}
}
