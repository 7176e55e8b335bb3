/*
 * Builds a one-bar lead on scale tones above the chord degree, with one figure for every fourth
 * bar and another for the rest. Both figures leave their opening slot without a note. Slot 0 of
 * either pattern is marked tied only when the index is above zero, so bar 0 never carries that
 * mark.
 */
using Lunar.Music;
using System.Collections.Generic;

namespace BandStyles
{
    [Lunar.Music.Pattern("Ulver", GeneratorKind.Lead)]
    public class UlverGodLoveLead : MusicalPatternGenerator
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

            // A remainder of 3 from index mod 4 picks this figure, for bars 3, 7, 11 and so on. A
            // negative index never reaches it.
            if (change.index % 4 >= 3)
            {
                // A quarter, two eighths and two quarters sum to one whole in five slots, and slot
                // 0 receives no note.
                var pattern = new MusicalPattern(new List<NoteDuration>() { NoteDuration.Quarter, NoteDuration.Eight, NoteDuration.Eight, NoteDuration.Quarter, NoteDuration.Quarter });
                CreateNote(pattern, 1, rootTone, key, octave, true);
                CreateNote(pattern, 2, thirdTone, key, octave, true);
                // Slot 3 receives two CreateNote calls, one for the second and one for the sixth.
                CreateNote(pattern, 3, secondTone, key, octave, true);
                CreateNote(pattern, 3, sixthTone, key, octave, true);
                CreateNote(pattern, 4, rootTone, key, octave, true);
                pattern.GetEvent(0).tied = change.index > 0;

                return pattern;
            }
            else
            {
                // On the eighth grid, slots 0 and 1 get no note, and the line runs second, third,
                // fifth, third, second and down to the root at slot 7.
                var pattern = new MusicalPattern(NoteDuration.Eight);
                CreateNote(pattern, 2, secondTone, key, octave, true);
                CreateNote(pattern, 3, thirdTone, key, octave, true);
                CreateNote(pattern, 4, fifthTone, key, octave, true);
                CreateNote(pattern, 5, thirdTone, key, octave, true);
                CreateNote(pattern, 6, secondTone, key, octave, true);
                CreateNote(pattern, 7, rootTone, key, octave, true);
                pattern.GetEvent(0).tied = change.index > 0;

                return pattern;
            }
        }
    }
}
