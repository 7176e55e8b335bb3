/*
 * Holds the chord root for a whole note in two octaves: both CreateNote calls target slot 0, one
 * at the generator's octave and one an octave above.
 */
namespace Lunar.Music
{
    [Pattern("Demo", GeneratorKind.Chord)]
    public class SimpleOctave : MusicalPatternGenerator
    {
        public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
        {
            var chordTones = key.GetChordFromDegree(chord);
            var pattern = new MusicalPattern(NoteDuration.Whole);
            CreateNote(pattern, 0, chordTones.Root, key, octave, false);
            CreateNote(pattern, 0, chordTones.Root, key, octave + 1, false);
            return pattern;
        }
    }   
}
