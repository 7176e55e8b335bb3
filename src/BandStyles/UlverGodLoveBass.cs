/*
 * Generates a one-bar bassline on tones counted up the scale from the chord degree. Three bars in
 * every four share one rhythm, and every fourth bar gets its own turnaround. Duration lists are
 * built first and turned into a pattern, then slots are filled by index with CreateNote at the
 * inherited octave.
 */
using Lunar.Music;
using System.Collections.Generic;

namespace BandStyles
{
    [Lunar.Music.Pattern("Ulver", GeneratorKind.Bassline)]
    public class UlverGodLoveBass : MusicalPatternGenerator
    {
        public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
        {
            var rootTone = key.GetToneFromDegree(chord);
            var secondTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 1));
            var thirdTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 2));
            var fourthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 3));
            var fifthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 4));
            var seventhTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 6));

            MusicalPattern pattern;

            // A remainder of 3 from index mod 4 selects the turnaround, so bars 3, 7 and 11 take
            // it. Negative indexes give a remainder of zero or below and use the else branch.
            if (change.index % 4 >= 3)
            {
                var durations = new List<NoteDuration>();
                durations.Add(NoteDuration.Quarter);
                durations.Add(NoteDuration.Sixteen);
                // One quarter, one sixteenth, six thirty-seconds and two quarters give 1/4 + 1/16
                // + 6/32 + 2/4 = one whole across ten slots, 0 to 9.
                for (int i = 1; i <= 6; i++)
                    durations.Add(NoteDuration.ThirtyTwo);
                durations.Add(NoteDuration.Quarter);
                durations.Add(NoteDuration.Quarter);

                pattern = new MusicalPattern(durations);
                CreateNote(pattern, 0, rootTone, key, octave, true);
                CreateNote(pattern, 1, rootTone, key, octave, true);

                // The six thirty-seconds at slots 2 to 7 all repeat the third, and slot 9, the
                // last quarter, gets no note.
                for (int i = 2; i <= 7; i++)
                    CreateNote(pattern, i, thirdTone, key, octave, true);
                CreateNote(pattern, 8, secondTone, key, octave, true);

                return pattern;
            }
            else
            {
                var durations = new List<NoteDuration>();
                // These lengths add to 1/4 + 1/4 + 1/16 + 1/8 + 1/4 = 15/16. Dotting slot 3 turns
                // its eighth into 3/16, which brings the bar to a whole.
                durations.Add(NoteDuration.Quarter);
                durations.Add(NoteDuration.Quarter);
                durations.Add(NoteDuration.Sixteen);
                durations.Add(NoteDuration.Eight);
                durations.Add(NoteDuration.Quarter);

                pattern = new MusicalPattern(durations);
                CreateNote(pattern, 0, rootTone, key, octave, true);
                CreateNote(pattern, 1, rootTone, key, octave, true);
                // The seventh is played one octave below the base, a step under the root that
                // follows it.
                CreateNote(pattern, 2, seventhTone, key, octave - 1, true);
                CreateNote(pattern, 3, rootTone, key, octave, true);
                CreateNote(pattern, 4, thirdTone, key, octave, true);
                // Dots the eighth at slot 3.
                pattern.GetEvent(3).dotted = true;

                return pattern;
            }
        }
    }
}
