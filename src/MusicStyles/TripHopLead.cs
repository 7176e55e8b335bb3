/*
 * Contains two arpeggio generators that ignore the bar change and rebuild the same one-bar figure
 * from tones counted up the scale from the chord degree. TripHopLead plays fourth, third, fifth
 * twice over eighth, eighth, quarter lengths. TripHopOstinato alternates fifth and root across
 * eight eighths. Both place notes at the inherited octave through CreateNote.
 */
using Lunar.Music;
using System.Collections.Generic;

namespace MusicStyles
{
	// Massive Attack
	[Lunar.Music.Pattern("Massive Attack", GeneratorKind.Arpeggio)]
	public class TripHopLead : MusicalPatternGenerator
	{
		public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
		{
			var rootTone = key.GetToneFromDegree(chord);
			var secondTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 1)); // second
			var thirdTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 2)); // third
			var fourthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 3)); // fourth
			var fifthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 4)); // fifth
			var sixthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 5)); // sixth

			var durations = new List<NoteDuration>();
			// Eighth, eighth, quarter twice makes 2 × (1/8 + 1/8 + 1/4) = one whole in six slots,
			// and each three-slot half gets the same notes.
			durations.Add(NoteDuration.Eight);
			durations.Add(NoteDuration.Eight);
			durations.Add(NoteDuration.Quarter);
			durations.Add(NoteDuration.Eight);
			durations.Add(NoteDuration.Eight);
			durations.Add(NoteDuration.Quarter);

			var pattern = new MusicalPattern(durations);

            CreateNote(pattern, 0, fourthTone, key, octave, true);
            CreateNote(pattern, 1, thirdTone, key, octave, true);
            CreateNote(pattern, 2, fifthTone, key, octave, true);

            CreateNote(pattern, 3, fourthTone, key, octave, true);
            CreateNote(pattern, 4, thirdTone, key, octave, true);
            CreateNote(pattern, 5, fifthTone, key, octave, true);

			return pattern;
		}
	}

	// Massive Attack
	[Lunar.Music.Pattern("Massive Attack", GeneratorKind.Arpeggio)]
	public class TripHopOstinato : MusicalPatternGenerator
	{
		public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
		{
			var rootTone = key.GetToneFromDegree(chord);
			var fifthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 4)); // fifth

			var pattern = new MusicalPattern(NoteDuration.Eight);

            // Even slots take the fifth and odd slots the root, so the bar starts on the fifth and
            // ends on the root at slot 7.
            for (int i = 0; i < 8; i++)
                CreateNote(pattern, i, (i%2 == 0) ? fifthTone : rootTone, key, octave, true);

			return pattern;
		}
	}
}
