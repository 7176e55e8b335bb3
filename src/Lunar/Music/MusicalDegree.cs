namespace Lunar.Music
{
	/// <summary>
	/// The seven degrees of a scale, I to VII, indexing the scale's tones from 0.
	/// </summary>
	public enum MusicalDegree
	{
		I, II, III, IV, V, VI, VII
	}
}
