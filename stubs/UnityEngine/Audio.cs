// A stand-in for the Unity engine: audio components only hold what is set; no sound leaves the process.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1;
		public float volume { get; set; } = 1;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioListener : Behaviour { }

	public class AudioReverbFilter : Behaviour { }

	public static class AudioSettings
	{
		public static int outputSampleRate { get; } = 48000;
	}
}
