/*
 * Arpeggiates the chord over two passes, placing each chord tone in a slot and shifting its
 * octave. Each pass runs steadily up, or steadily down when ascending is false. Pass j writes
 * slots j*toneCount through j*toneCount+toneCount-1, and a running mark holds the MIDI value of
 * the previous note in that pass.
 */
namespace Lunar.Music
{
    [Pattern("Demo", GeneratorKind.Arpeggio)]
    public class SimpleArpeggio : MusicalPatternGenerator
    {
        public bool ascending = true;

        public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
        {
            var chordTones = key.GetChordFromDegree(chord);
            var pattern = new MusicalPattern(NoteDuration.Eight);
            var toneCount = chordTones.ToneCount;

			// Chords with fewer than four tones are still walked four times per pass, so a triad
			// fills slots 0 to 7 over the two passes. GetTone supplies the tone and its octave
			// offset for each index.
			if (toneCount < 4)
				toneCount = 4;

			for (int j = 0; j < 2; j++)
			{
                // The mark resets at the start of every pass: 0 lets the first ascending note keep
                // its octave, and 9999 lets the first descending note keep its.
                int mark;
                if (ascending)
                    mark = 0;
                else
                    mark = 9999;

				for (int i = 0; i < toneCount; i++)
				{
					var ev = pattern.GetEvent(j*toneCount+i);
					ev.kind = MusicalPatternEvent.Kind.Note;
					var content = ev.AddContent();

					content.tone = chordTones.GetTone(i, out content.octave);
					content.octave += octave;
					content.volume = MusicalPatternGenerator.dynamicsForte();

                    int val = MusicUtils.GetNoteMidiValue(content.tone, content.octave);

                    // An ascending note is lifted an octave at a time until it is no lower than
                    // the previous note, and a descending one is dropped until it is no higher.
                    if (ascending)
                    {
                        while (val < mark)
                        {
                            content.octave += 1;
                            val = MusicUtils.GetNoteMidiValue(content.tone, content.octave);
                        }
                    }
                    else
                    {
                        while (val > mark)
                        {
                            content.octave -= 1;
                            val = MusicUtils.GetNoteMidiValue(content.tone, content.octave);
                        }
                    }

                    mark = val;
                }
			}

			return pattern;
        }
    }
}
