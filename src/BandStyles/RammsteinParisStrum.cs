/*
 * Fills eight eighth-note slots with a chord figure played twice per bar: the root in the base
 * octave, then the third, root and fifth one octave up. The base register is the inherited octave
 * field, and only tones from the key's chord for the given degree are used.
 */
using Lunar.MIDI;
using Lunar.Music;

namespace BandStyles
{
    [Lunar.Music.Pattern("Rammstein", GeneratorKind.Arpeggio)]
    public class RammsteinParisStrum : MusicalPatternGenerator
    {
        public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
        {
            var pattern = new MusicalPattern(NoteDuration.Eight);
            var chordTones = key.GetChordFromDegree(chord);

            CreateNote(pattern, 0, chordTones.Root, key, octave, true);
            CreateNote(pattern, 1, chordTones.Third, key, octave+1, true);
            CreateNote(pattern, 2, chordTones.Root, key, octave+1, true);
            CreateNote(pattern, 3, chordTones.Fifth, key, octave+1, true);
            // Slots 4 to 7 repeat the figure of slots 0 to 3 note for note.
            CreateNote(pattern, 4, chordTones.Root, key, octave, true);
            CreateNote(pattern, 5, chordTones.Third, key, octave+1, true);
            CreateNote(pattern, 6, chordTones.Root, key, octave+1, true);
            CreateNote(pattern, 7, chordTones.Fifth, key, octave+1, true);

            return pattern;
        }
    }
}
