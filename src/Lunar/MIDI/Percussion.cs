namespace Lunar.MIDI
{
	/// <summary>
	/// The General MIDI percussion keys, played as note numbers on channel 10.
	/// </summary>
	public enum Percussion
	{
		AcousticBassDrum = 35, BassDrum1, SideStick, AcousticSnare, HandClap, ElectricSnare, LowFloorTom,
		ClosedHi_Hat, HighFloorTom, PedalHi_Hat, LowTom, OpenHi_Hat, Low_MidTom, Hi_MidTom, CrashCymbal1,
		HighTom, RideCymbal1, ChineseCymbal, RideBell, Tambourine, SplashCymbal, Cowbell, CrashCymbal2
	}
}
