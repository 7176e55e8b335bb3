namespace Lunar.Music
{
	/// <summary>
	/// The twelve tones of an octave in semitone order from C, so tone arithmetic wraps by 12 and
	/// tone + 12 · octave is the MIDI note number.
	/// </summary>
	public enum MusicalTone
	{
		C, CSharp, D, DSharp, E, F, FSharp, G, GSharp, A, ASharp, B
	}
}
