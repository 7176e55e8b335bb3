/*
 * One track of dynamic music, with its audio emitter, the previous and current parameter sets, a
 * controller and a transpose amount.
 */
using Lunar.Audio.Core;
using UnityEngine;

namespace Lunar.Music
{
    public class DynamicMusicTrack
    {
        public DynamicMusicTrackParameters lastParams;
        public DynamicMusicTrackParameters curParams;
        public TrackControllerDelegate controller;
        public AudioEmitter emitter;
        public bool isPercussion;
        public int transpose = 0;

        public float GetPitch(int note)
        {
            // Equal-tempered frequency ratio for a semitone offset: note 12 gives 2, note -12
            // gives 0.5 and note 7 gives about 1.498.
            return Mathf.Pow(2, note / 12.0f);
        }
    }
}
