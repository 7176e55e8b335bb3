/*
 * Musical scale types: major, minor, harmonic minor and melodic minor.
 */
namespace Lunar.Music
{
	public enum MusicalScaleType
    { 
        Major,
        Minor,
        HarmonicMinor,
        MelodicMinor
    }
}
