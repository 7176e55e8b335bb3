namespace Lunar.MIDI
{
	/// <summary>
	/// The type byte that follows 0xFF in a Standard MIDI File text meta event.
	/// </summary>
	public enum MIDIMetaTextType
	{
		TrackName = 3
	}
}
