/*
 * Builds one bar of drums from fifteen sixteenths and two thirty-seconds (15/16 + 2/32 = one
 * whole), giving seventeen slots numbered 0 to 16. A closed hi-hat runs on slots 0 to 14, and
 * snares and bass drums are added on chosen slots. The last two slots carry a snare pair.
 */
using Lunar.Music;
using System.Collections.Generic;

namespace MusicStyles
{
	// Portishead
	[Lunar.Music.Pattern("Portishead", GeneratorKind.Percussion)]
	public class PortisheadRoadsBeat : MusicalPatternGenerator
	{
		public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
		{
			var durations = new List<NoteDuration>();
			
			for (int i = 1; i <= 15; i++)
				durations.Add(NoteDuration.Sixteen);

			durations.Add(NoteDuration.ThirtyTwo);
			durations.Add(NoteDuration.ThirtyTwo);

			var pattern = new MusicalPattern(durations);

			for (int i = 0; i < 15; i++)
				CreatePercussion(pattern, i, Lunar.MIDI.Percussion.ClosedHi_Hat);

            CreatePercussion(pattern, 15, Lunar.MIDI.Percussion.AcousticSnare);
			CreatePercussion(pattern, 16, Lunar.MIDI.Percussion.AcousticSnare);
			
			CreatePercussion(pattern, 0, Lunar.MIDI.Percussion.AcousticBassDrum);
			CreatePercussion(pattern, 2, Lunar.MIDI.Percussion.AcousticBassDrum);
			
			CreatePercussion(pattern, 4, Lunar.MIDI.Percussion.AcousticSnare);
			
			CreatePercussion(pattern, 7, Lunar.MIDI.Percussion.AcousticBassDrum);
			CreatePercussion(pattern, 9, Lunar.MIDI.Percussion.AcousticBassDrum);
			CreatePercussion(pattern, 10, Lunar.MIDI.Percussion.AcousticBassDrum);
			
			CreatePercussion(pattern, 12, Lunar.MIDI.Percussion.AcousticSnare);

			// Slots 14, 15 and 16 are flagged together as a triplet, covering the final hi-hat
			// sixteenth and the two snare thirty-seconds.
			pattern.GetEvent(14).triplet = true;
			pattern.GetEvent(15).triplet = true;
			pattern.GetEvent(16).triplet = true;

			return pattern;
		}
	}
}
