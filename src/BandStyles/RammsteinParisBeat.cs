/*
 * Lays out one bar of drums on a fixed grid of nine slots: a quarter, an eighth, a quarter, then
 * six sixteenths (1/4 + 1/8 + 1/4 + 6/16 = one whole). A crash opens bar 0 only. Hi-hats are
 * placed first, then snares and bass drums are added onto slots that may already hold a hat.
 */
using Lunar.MIDI;
using Lunar.Music;
using System.Collections.Generic;

namespace BandStyles
{
    [Lunar.Music.Pattern("Rammstein", GeneratorKind.Percussion)]
    public class RammsteinParisBeat : MusicalPatternGenerator
    {
        public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
        {
			var durations = new List<NoteDuration>();
			durations.Add(NoteDuration.Quarter);
			durations.Add(NoteDuration.Eight);
			durations.Add(NoteDuration.Quarter);
			durations.Add(NoteDuration.Sixteen);
			durations.Add(NoteDuration.Sixteen);
			durations.Add(NoteDuration.Sixteen);
			durations.Add(NoteDuration.Sixteen);
			durations.Add(NoteDuration.Sixteen);
			durations.Add(NoteDuration.Sixteen);

			var pattern = new MusicalPattern(durations);
			
            var inserted = change.index == 0 ? 1 : 0;

            if (change.index == 0)
                CreatePercussion(pattern, 0, Lunar.MIDI.Percussion.CrashCymbal2);

            // Closed hi-hat goes on every slot from 0 to 8 except slot 4. Slot 0 is skipped when
            // the index is zero or less, so bar 0 starts with the crash alone and a negative index
            // leaves slot 0 with neither.
            for(int i=0; i <= 8; i++)
            {
                if (i == 4) // no hi in the 5th
                    continue;

                if (i == 0 && change.index <= 0)
                    continue;

                CreatePercussion(pattern, i, Lunar.MIDI.Percussion.ClosedHi_Hat);
            }

            CreatePercussion(pattern, 1, Lunar.MIDI.Percussion.ElectricSnare);
            CreatePercussion(pattern, 3, Lunar.MIDI.Percussion.ElectricSnare);

            // Bass drums at 0, 2 and 6 are added after the hats, so slot 0 carries a kick in every
            // bar.
            CreatePercussion(pattern, 0, Lunar.MIDI.Percussion.BassDrum1);
            CreatePercussion(pattern, 2, Lunar.MIDI.Percussion.BassDrum1);
            CreatePercussion(pattern, 6, Lunar.MIDI.Percussion.BassDrum1);

            return pattern;
        }
    }
}
