/*
 * Writes a fixed riff of eight eighths for the demo lead, all in the generator's base octave. It
 * is mostly the chord's root, with the fifth at slots 0 and 3 and the sixth at slot 6. Tones are
 * found by stepping the chord degree up the scale and asking the key for each, and only the root,
 * fifth and sixth reach the pattern.
 */
namespace Lunar.Music
{
    [Pattern("Demo", GeneratorKind.Lead)]
    public class RoarRiff : MusicalPatternGenerator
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
            var pattern = new MusicalPattern(NoteDuration.Eight);

            CreateNote(pattern, 0, fifthTone, key, octave, false);
            CreateNote(pattern, 1, rootTone, key, octave, false);
            CreateNote(pattern, 2, rootTone, key, octave, false);
            CreateNote(pattern, 3, fifthTone, key, octave, false);

            // The second half opens on the root instead of the fifth and moves its step away to
            // the sixth at slot 6.
            CreateNote(pattern, 4, rootTone, key, octave, false);
            CreateNote(pattern, 5, rootTone, key, octave, false);
            CreateNote(pattern, 6, sixthTone, key, octave, false);
            CreateNote(pattern, 7, rootTone, key, octave, false);

            return pattern;
        }
    }
}
