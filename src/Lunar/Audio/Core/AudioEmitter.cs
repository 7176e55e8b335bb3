/*
 * Plays one named clip at a time through a single AudioSource, then pans and fades it by where a
 * target sits on screen. Play looks the clip up through AudioManager, sets looping, and calls
 * Restart. Restart starts playback and marks the emitter busy until one clip length has passed.
 * While busy, Update recomputes volume and pan each frame. Once free, it fires and clears the
 * finish callback.
 */
using UnityEngine;
using System;
using Lunar.Core;

namespace Lunar.Audio.Core
{
	public class AudioEmitter : PlayerBehaviour
	{
		public GameEntity target;

		bool _reserve;
		float _freeTime;
		float _volume = 1;
		Action<AudioEmitter> _onFinish;
		AudioSource audioSource;
		AudioReverbFilter reverb;

		public float duration
		{
			get
			{
				if (audioSource.clip != null) return audioSource.clip.length;
				return 0;
			}
		}

		/// <summary>
		/// Free once one clip length has passed since Restart and no reserve is held; a looping
		/// clip still turns free after its first pass.
		/// </summary>
		public bool isFree { get { return Time.time > _freeTime && !_reserve; } }
		public void SetReserve(bool value)
		{
			_reserve = value;
		}

		public void SetCallback(Action<AudioEmitter> callback)
		{
			_onFinish = callback;
		}

		public void Restart(float pitch=1, float volume=1)
		{
			AudioClip clip = audioSource.clip;
			if (clip == null) return;

			audioSource.pitch = pitch;
			_volume = volume;
			audioSource.Play();

			UpdateVolume();

			_freeTime = Time.time + clip.length;

		}


		void Update()
		{
			if (isFree)
			{
				if (_onFinish != null)
				{
					// Cleared before the call, so the callback runs once and may safely register a
					// new one.
					var tmp = _onFinish;
					_onFinish = null;
					tmp(this);
				}
				return;
			}

			if (audioSource == null || target == null) return;

			UpdateVolume();
		}

		void UpdateVolume()
		{
			if (target == null) 
			{
				audioSource.volume = _volume * AudioManager.SFX_Volume;
				return;
			}
			var canvas = playerInstance.Canvas;
			var camera = canvas.Camera;

			float x, y;
			target.GetScreenPosition(out x, out y, true);
			float pan = x;

			if (pan < 0)
			{
				pan = 0;
			}
			if (pan > 1)
			{
				pan = 1;
			}

			// Maps the clamped screen x from 0..1 to a stereo pan of -1..1; x = 0.75 gives a pan
			// of 0.5.
			pan = pan * 2 - 1;

			
			x -= 0.5f;
			y -= 0.5f;

			// Distance from screen center, capped at 0.7, scaled and inverted: center gives full
			// volume, 0.35 gives 0.5, and anything beyond 0.665 falls under the 0.05 cutoff and is
			// silenced.
			var distance = Mathf.Sqrt(x * x + y * y);

			var viewportDistance = 0.7f;

			if (distance > viewportDistance) distance = viewportDistance;

			distance /= viewportDistance;
			distance = 1 - distance;

			if(distance < 0.05f) distance = 0f;

			audioSource.volume = distance * _volume * AudioManager.SFX_Volume;
			audioSource.panStereo = pan;
		}

		/// <summary>
		/// The next UpdateVolume overwrites this while the emitter is busy.
		/// </summary>
		public void SetVolume(float value)
		{
			audioSource.volume = value;
		}

		void Awake()
		{
			audioSource = GetComponent<AudioSource>();
			if (audioSource == null) audioSource = gameObject.AddComponent<AudioSource>();
			// Plays as 2D, so the pan and fade in UpdateVolume are the only positional effect.
			audioSource.spatialBlend = 0;
		}

		public void Stop()
		{
			_volume = 0;
			audioSource.Stop();
		}

		public void Play(string name, bool shouldLoop = false, float pitch=1, float volume=1)
		{
			if (audioSource == null) return;
			if (AudioManager.Enabled == false) return;
			AudioClip clip = AudioManager.Instance.FindClip(name);
			if (clip == null) return;

			audioSource.clip = clip;
			audioSource.loop = shouldLoop;
			Restart(pitch, volume);

		}
	}
}
