/*
 * Track volume and sample name, which track controller callbacks receive by ref and can edit in
 * place.
 */
namespace Lunar.Music
{
	public delegate void TrackControllerDelegate(int trackID, int barID, DynamicMusicIntensity intensity, ref DynamicMusicTrackParameters trackParams);

    public struct DynamicMusicTrackParameters
	{
        public float volume;
        public string sampleName;
    }
}
