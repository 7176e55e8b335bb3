/*
 * Lays the chord's root, third and fifth on the first three quarter-note slots, each at or above
 * the one before. CreateBassNote carries the previous note's MIDI value through a ref parameter,
 * so Generate must call it in slot order for the climb to hold.
 */
namespace Lunar.Music
{
    [Pattern("Demo", GeneratorKind.Bassline)]
    public class SimpleBass : MusicalPatternGenerator
    {
        /// <summary>
        /// Starts the note at the base octave and raises it an octave at a time until its MIDI
        /// value is not below prevValue. It then stores that value back into prevValue for the next
        /// call.
        /// </summary>
        private void CreateBassNote(MusicalPattern pattern, int index, MusicalTone tone, float volume, MusicalScale scale, ref int prevValue, ref int currentValue)
        {
            var ev = pattern.GetEvent(index);
            ev.kind = MusicalPatternEvent.Kind.Note;
            var content = ev.AddContent();
            content.octave = octave;
            content.volume = volume;
            content.tone = tone;
            currentValue = MusicUtils.GetNoteMidiValue(tone, content.octave);

            while (currentValue < prevValue)
            {
                content.octave++;
                currentValue = MusicUtils.GetNoteMidiValue(tone, content.octave);
            }
            prevValue = currentValue;
        }

        public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
        {
            var chordTones = key.GetChordFromDegree(chord);
            var pattern = new MusicalPattern(NoteDuration.Quarter);
            int currentValue = 0;
            // Starting previousValue at zero leaves the root at the base octave, and currentValue
            // is only written by the helper.
            int previousValue = 0;

            CreateBassNote(pattern, 0, chordTones.Root, dynamicsForte(), key, ref previousValue, ref currentValue);
            CreateBassNote(pattern, 1, chordTones.Third, dynamicsForte(), key, ref previousValue, ref currentValue);
            CreateBassNote(pattern, 2, chordTones.Fifth, dynamicsForte(), key, ref previousValue, ref currentValue);                       

            return pattern;
        }
    }   
}
