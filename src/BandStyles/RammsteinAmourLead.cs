/*
 * Builds a one-bar lead line from the scale tones counted up from the chord's degree, and picks
 * one of two fixed figures by bar parity. Generate maps the chord degree, and the degrees one to
 * six steps above it, to tones through the key. It then lays a list of note lengths into a
 * MusicalPattern and fills slots by index with CreateNote, using the inherited octave field. Even
 * bars alternate root and third, while odd bars run a longer figure that drops some tones an
 * octave.
 */
using Lunar.Music;
using System.Collections.Generic;

namespace BandStyles
{
    [Lunar.Music.Pattern("Rammstein", GeneratorKind.Lead)]
    public class RammsteinAmourLead : MusicalPatternGenerator
    {
        public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
        {
            var rootTone = key.GetToneFromDegree(chord);
            var secondTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 1));
            var thirdTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 2));
            var fourthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 3));
            var fifthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 4));
            var sixthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 5));
            var seventhTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 6));

            var durations = new List<NoteDuration>();

            // An even index takes the first figure. A negative odd index gives a remainder of -1
            // in C#, so it lands in the else branch like any other odd bar.
            if (change.index % 2 == 0)
            {
				durations.Add(NoteDuration.Quarter);
				durations.Add(NoteDuration.Quarter);
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Quarter);
				durations.Add(NoteDuration.Eight);

				var pattern = new MusicalPattern(durations);

				CreateNote(pattern, 0, rootTone, key, octave, true);
				CreateNote(pattern, 1, thirdTone, key, octave, true);
				CreateNote(pattern, 2, rootTone, key, octave, true);
				CreateNote(pattern, 3, thirdTone, key, octave, true);
				CreateNote(pattern, 4, rootTone, key, octave, true);

				return pattern;
			}
			else
			{
				// Seven slots are laid out but only slots 0 to 5 get a note, so slot 6 is left
				// without content.
				durations.Add(NoteDuration.Quarter);
				durations.Add(NoteDuration.Quarter);
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Sixteen);
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Eight);

				var pattern = new MusicalPattern(durations);

                // The fourth and fifth are taken from one octave below the generator's octave, so
                // the line dips beneath the root before climbing back to the third and second.
                CreateNote(pattern, 0, fourthTone, key, octave - 1, true);
                CreateNote(pattern, 1, rootTone, key, octave, true);
                CreateNote(pattern, 2, fifthTone, key, octave - 1, true);
                CreateNote(pattern, 3, fifthTone, key, octave - 1, true);
                CreateNote(pattern, 4, thirdTone, key, octave, true);
                CreateNote(pattern, 5, secondTone, key, octave, true);
				// Dots the eighth at slot 2, making it half again as long.
				pattern.GetEvent(2).dotted = true;

				return pattern;
			}
        }
    }
}
