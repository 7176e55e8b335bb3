namespace Lunar.MIDI
{
	/// <summary>
	/// The type byte that follows 0xFF in a Standard MIDI File text meta event.
	/// </summary>
	public enum MIDIMetaTextType
	{
		Text = 1,
		Copyright = 2,
		TrackName = 3,
		InstrumentName = 4,
		Lyric = 5,
		Marker = 6,
		CuePoint = 7
	}
}
