/*
 * Builds a sixteenth-note Ulver-style percussion bar, with kick and hi-hat on even steps and snare
 * on odd steps. A finished bar cuts that run short and ends in a snare and tom fill.
 */
using Lunar;
using UnityEngine;
using Lunar.Music;
using Lunar.MIDI;

namespace BandStyles {
	[Pattern("Ulver", GeneratorKind.Percussion)]
	public class UlverWolfFearBeat : MusicalPatternGenerator {

		public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change) {
			var pattern = new MusicalPattern(NoteDuration.Sixteen);

			// A finished bar stops the groove after step 9, which leaves step 10 empty before the
			// fill on steps 11 to 15.
			var total = change.finished ? 10 : 16;
			for (var i = 0; i < total; i++) {
				if ((i % 2) == 0) {
					// Only step 0 of a started bar swaps the hi-hat for a crash.
					this.CreatePercussion(pattern, i, (i == 0) && change.started ? Percussion.CrashCymbal1 : Percussion.OpenHi_Hat);
					this.CreatePercussion(pattern, i, Percussion.BassDrum1);
				} else {
					this.CreatePercussion(pattern, i, Percussion.ElectricSnare);
				}
			}

			if (change.finished) {
				this.CreatePercussion(pattern, 11, Percussion.ElectricSnare);

				this.CreatePercussion(pattern, 12, Percussion.Low_MidTom);
				this.CreatePercussion(pattern, 13, Percussion.Low_MidTom);
				this.CreatePercussion(pattern, 14, Percussion.LowTom);
				this.CreatePercussion(pattern, 15, Percussion.HighFloorTom);
			}

			return pattern;
		}

	}

}
