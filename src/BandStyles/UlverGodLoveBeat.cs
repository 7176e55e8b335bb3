/*
 * Builds one bar of Ulver-style percussion. A finished bar gets a fixed fill of ten uneven steps.
 * Any other bar gets a quarter-note groove whose first hit alternates with the bar index.
 */
using System.Collections.Generic;
using Lunar;
using UnityEngine;
using Lunar.Music;
using Lunar.MIDI;

namespace BandStyles {
	[Pattern("Ulver", GeneratorKind.Percussion)]
	public class UlverGodLoveBeat : MusicalPatternGenerator {

		public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change) {
			MusicalPattern pattern;
			// A finished bar plays a fill in place of the groove.
			if (change.finished) {
				var sizes = new List<NoteDuration>();

				sizes.Add(NoteDuration.Quarter);
				sizes.Add(NoteDuration.Sixteen);

				// The six thirty-second steps sit at indices 2 to 7, which the tom loop below must
				// match. This brings the sizes list to ten entries.
				for (var i = 1; i <= 6; i++) {
					sizes.Add(NoteDuration.ThirtyTwo);
				}

				sizes.Add(NoteDuration.Quarter);
				sizes.Add(NoteDuration.Quarter);

				pattern = new MusicalPattern(sizes);

				this.CreatePercussion(pattern, 0, Percussion.BassDrum1);

				this.CreatePercussion(pattern, 1, Percussion.BassDrum1);

				for (var i = 2; i <= 7; i++) {
					this.CreatePercussion(pattern, i, Percussion.HighFloorTom);
					this.CreatePercussion(pattern, i, Percussion.LowTom);
				}

				// Index 8 is the first trailing quarter, and index 9 is left silent.
				this.CreatePercussion(pattern, 8, Percussion.SideStick);
				this.CreatePercussion(pattern, 8, Percussion.ElectricSnare);
			} else {
				pattern = new MusicalPattern(NoteDuration.Quarter);
				// Even bar indices open on the kick, and odd ones on pedal hi-hat plus ride bell;
				// for example, index 3 gives 3 % 2 = 1, the hi-hat branch.
				if (change.index % 2 == 0) {
					this.CreatePercussion(pattern, 0, Percussion.BassDrum1);
				} else {
					this.CreatePercussion(pattern, 0, Percussion.PedalHi_Hat);
					this.CreatePercussion(pattern, 0, Percussion.RideBell);
				}

				this.CreatePercussion(pattern, 1, Percussion.BassDrum1);
				this.CreatePercussion(pattern, 2, Percussion.SideStick);
				this.CreatePercussion(pattern, 2, Percussion.ElectricSnare);
				// The crash and open hi-hat land on steps 0 and 1 in every groove bar, on top of
				// the alternating hit.
				this.CreatePercussion(pattern, 0, Percussion.CrashCymbal2);
				this.CreatePercussion(pattern, 1, Percussion.OpenHi_Hat);
			}

			return pattern;
		}

	}

}
