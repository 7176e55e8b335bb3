/*
 * Holds two percussion generators, and each rebuilds the same bar on every call regardless of key,
 * chord or bar change. TripHopBeat stacks pedal hi-hat, ride, bass drum and snare on an eighth
 * grid. TripHopTambourineBeat puts a tambourine on each quarter of a sixteenth grid, with a pedal
 * hi-hat around it.
 */
using Lunar.MIDI;
using Lunar.Music;

namespace MusicStyles
{
	// Massive Attack
	[Lunar.Music.Pattern("Massive Attack", GeneratorKind.Percussion)]
	public class TripHopBeat : MusicalPatternGenerator
	{
		public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
		{
			var pattern = new MusicalPattern(NoteDuration.Eight);

			// Every one of the eight slots gets the pedal hi-hat. The even slots 0, 2, 4 and 6 add
			// the ride, slots 0 and 1 add the bass drum, and slot 4 adds the snare.
			for(int i=0; i < 8; i++)
            {
                CreatePercussion(pattern, i, Lunar.MIDI.Percussion.PedalHi_Hat);

                if (i % 2 == 0)
                    CreatePercussion(pattern, i, Lunar.MIDI.Percussion.RideCymbal1);

                if (i < 2)
                    CreatePercussion(pattern, i, Lunar.MIDI.Percussion.BassDrum1);

                if (i == 4)
                    CreatePercussion(pattern, i, Lunar.MIDI.Percussion.AcousticSnare);
            }

			return pattern;
		}
	}

    [Lunar.Music.Pattern("Massive Attack", GeneratorKind.Percussion)]
	public class TripHopTambourineBeat : MusicalPatternGenerator
	{
		public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
		{
			var pattern = new MusicalPattern(NoteDuration.Sixteen);

			CreatePercussion(pattern, 0, Lunar.MIDI.Percussion.Tambourine);
            CreatePercussion(pattern, 4, Lunar.MIDI.Percussion.Tambourine);
            CreatePercussion(pattern, 8, Lunar.MIDI.Percussion.Tambourine);
            CreatePercussion(pattern, 12, Lunar.MIDI.Percussion.Tambourine);

			// The pedal hi-hat skips every slot where i mod 4 is 3, so slots 3, 7, 11 and 15 are
			// left to it empty.
			for (int i = 0; i < 16; i++)
			{
				if (i % 4 != 3)
					CreatePercussion(pattern, i, Lunar.MIDI.Percussion.PedalHi_Hat); // The shaker has only one note.
			}			

			return pattern;
		}
	}
}
