/*
 * Produces a one-bar bassline that hammers the chord root and jumps up an octave on set slots.
 * Even bars use a figure framed by rests, and odd bars a continuous one. The chord's tones come
 * from the key but only the root is used, and the inherited octave field sets the base register.
 */
using Lunar.Music;
using System.Collections.Generic;

namespace BandStyles
{
    [Lunar.Music.Pattern("Rammstein", GeneratorKind.Bassline)]
    public class RammsteinIchWillBass : MusicalPatternGenerator
    {
        public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
        {
			MusicalPattern pattern;
			var chordTones = key.GetChordFromDegree(chord);

			// Even-indexed bars use this figure; a negative odd index yields -1 here and so takes
			// the else branch.
			if (change.index % 2 == 0)
			{
				var durations = new List<NoteDuration>();
				// Six eighths and a closing quarter fill 6/8 + 1/4 = one whole, and rests at slots
				// 0 and 6 bracket five root notes.
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Eight);
				durations.Add(NoteDuration.Quarter);

				pattern = new MusicalPattern(durations);
				CreatePause(pattern, 0);
				CreateNote(pattern, 1, chordTones.Root, key, octave, false);
				CreateNote(pattern, 2, chordTones.Root, key, octave+1, false);
				CreateNote(pattern, 3, chordTones.Root, key, octave, false);
				CreateNote(pattern, 4, chordTones.Root, key, octave, false);
				CreateNote(pattern, 5, chordTones.Root, key, octave+1, false);
				CreatePause(pattern, 6);
			}
			else
			{
				// Here the code fills slots 0 to 7 of an all-eighth pattern, with the octave jump
				// on slots 1, 4 and 7.
				pattern = new MusicalPattern(NoteDuration.Eight);
				CreateNote(pattern, 0, chordTones.Root, key, octave, false);
				CreateNote(pattern, 1, chordTones.Root, key, octave+1, false);
				CreateNote(pattern, 2, chordTones.Root, key, octave, false);
				CreateNote(pattern, 3, chordTones.Root, key, octave, false);
				CreateNote(pattern, 4, chordTones.Root, key, octave+1, false);
				CreateNote(pattern, 5, chordTones.Root, key, octave, false);
				CreateNote(pattern, 6, chordTones.Root, key, octave, false);
				CreateNote(pattern, 7, chordTones.Root, key, octave + 1, false);
			}            

            return pattern;
        }
    }
}
