/*
 * Generates a four-bar bassline cycle from the scale tones above the chord degree, picking one of
 * three figures from the bar index modulo 4. Each figure builds its own duration list or eighth
 * grid and fills slots by index with CreateNote at the inherited octave. It then returns at once.
 */
using Lunar.Music;
using System.Collections.Generic;

namespace MusicStyles
{
	// Massive Attack
	[Lunar.Music.Pattern("Massive Attack", GeneratorKind.Bassline)]
	public class TripHopBass : MusicalPatternGenerator
	{
		public override MusicalPattern Generate(MusicalScale key, MusicalDegree chord, BarChange change)
		{
			var rootTone = key.GetToneFromDegree(chord);
			var secondTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 1)); // second
			var thirdTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 2)); // third
			var fourthTone = key.GetToneFromDegree(MusicTheory.AddIntervalToDegree(chord, 3)); // fourth

			// Remainders 0 and 2 get their own figures. Remainders 1 and 3 fall to default, as do
			// the negative remainders C# gives for negative indexes.
			switch (change.index % 4)
			{
				case 0:
                    {
						var durations = new List<NoteDuration>();
						// Eighth, eighth, quarter, quarter, eighth add to 7/8, and dotting the
						// quarter at slot 3 adds 1/8, making the bar a whole.
						durations.Add(NoteDuration.Eight);
						durations.Add(NoteDuration.Eight);
						durations.Add(NoteDuration.Quarter);
						durations.Add(NoteDuration.Quarter);
						durations.Add(NoteDuration.Eight);

						var pattern = new MusicalPattern(durations);

                        CreateNote(pattern, 0, rootTone, key, octave, true);
                        CreateNote(pattern, 1, rootTone, key, octave, true);
                        CreateNote(pattern, 2, rootTone, key, octave, true);
                        CreateNote(pattern, 3, fourthTone, key, octave, true);
                        CreateNote(pattern, 4, thirdTone, key, octave, true);
						// Dots the quarter at slot 3, making it half again as long.
						pattern.GetEvent(3).dotted = true;

						return pattern;
                    }

				case 2:
                    {
						var durations = new List<NoteDuration>();
						// Quarter, quarter, eighth, quarter, eighth already sum to one whole, so
						// no slot is dotted here. Slot 2 steps to the second instead of repeating
						// the root.
						durations.Add(NoteDuration.Quarter);
						durations.Add(NoteDuration.Quarter);
						durations.Add(NoteDuration.Eight);
						durations.Add(NoteDuration.Quarter);
						durations.Add(NoteDuration.Eight);

						var pattern = new MusicalPattern(durations);

                        CreateNote(pattern, 0, rootTone, key, octave, true);
                        CreateNote(pattern, 1, rootTone, key, octave, true);
                        CreateNote(pattern, 2, secondTone, key, octave, true);
                        CreateNote(pattern, 3, fourthTone, key, octave, true);
                        CreateNote(pattern, 4, thirdTone, key, octave, true);

						return pattern;
					}

                default:
                    {
						// A rest on slot 0 is followed by the root on slots 1 to 7, and slot 7 is
						// marked tied.
						var pattern = new MusicalPattern(NoteDuration.Eight);
						CreatePause(pattern, 0);
                        for (int i = 1; i <= 7; i++)
                            CreateNote(pattern, i, rootTone, key, octave, true);
                        pattern.GetEvent(7).tied = true;
						return pattern;
                    }
            } 
        }
    }
}
