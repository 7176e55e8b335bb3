/*
 * Produces one bar of drums for the demo style: a fill when the bar change reports finished, and a
 * steady groove otherwise. Each branch sets up its slots, places the bass drum and snare hits,
 * then adds open hi-hats onto slots that already hold a drum.
 */
using Lunar.MIDI;
using System.Collections.Generic;

namespace Lunar.Music
{
    [Pattern("Demo", GeneratorKind.Percussion)]
    public class RoarBeat : MusicalPatternGenerator
    {
        public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
        {
            // The finished flag is tested before the index, so a finished bar 0 gets the fill
            // rather than the crash.
            if (change.finished)
            {
                var durations = new List<NoteDuration>();
                // Six eighths and four sixteenths make 6/8 + 4/16 = one whole over ten slots, 0 to
                // 9. The sixteenths at slots 6 to 9 carry the snare roll.
                for (int i = 1; i <= 6; i++)
                    durations.Add(NoteDuration.Eight);
                for (int i = 1; i <= 4; i++)
                    durations.Add(NoteDuration.Sixteen);

                var pattern = new MusicalPattern(durations);
                CreatePercussion(pattern, 0, MIDI.Percussion.BassDrum1);
                CreatePercussion(pattern, 1, MIDI.Percussion.BassDrum1);
                CreatePercussion(pattern, 2, MIDI.Percussion.AcousticSnare);
                CreatePercussion(pattern, 3, MIDI.Percussion.BassDrum1);
                CreatePercussion(pattern, 5, MIDI.Percussion.BassDrum1);
                for (int i = 6; i <= 9; i++)
                    CreatePercussion(pattern, i, MIDI.Percussion.AcousticSnare);
                // Open hi-hats fall on slots 0, 2 and 4 only, so the sixteenth roll is left
                // without hats.
                CreatePercussion(pattern, 0, MIDI.Percussion.OpenHi_Hat);
                CreatePercussion(pattern, 2, MIDI.Percussion.OpenHi_Hat);
                CreatePercussion(pattern, 4, MIDI.Percussion.OpenHi_Hat);
                return pattern;
            }
            else
            {
                var pattern = new MusicalPattern(NoteDuration.Eight);
                CreatePercussion(pattern, 0, MIDI.Percussion.BassDrum1);
                CreatePercussion(pattern, 1, MIDI.Percussion.BassDrum1);
                CreatePercussion(pattern, 2, MIDI.Percussion.AcousticSnare);
                CreatePercussion(pattern, 3, MIDI.Percussion.BassDrum1);
                CreatePercussion(pattern, 5, MIDI.Percussion.BassDrum1);
                CreatePercussion(pattern, 6, MIDI.Percussion.AcousticSnare);
                CreatePercussion(pattern, 7, MIDI.Percussion.BassDrum1);
                // Slot 0 gets a crash on bar 0 and an open hi-hat on every other bar, so there the
                // crash takes the hat's place rather than joining it.
                CreatePercussion(pattern, 0, change.index == 0 ? MIDI.Percussion.CrashCymbal2 : MIDI.Percussion.OpenHi_Hat);
                CreatePercussion(pattern, 2, MIDI.Percussion.OpenHi_Hat);
                CreatePercussion(pattern, 4, MIDI.Percussion.OpenHi_Hat);
                CreatePercussion(pattern, 6, MIDI.Percussion.OpenHi_Hat);

                return pattern;
            }
        }
    }
}
