/*
 * Runs the game's audio from one lazily created GameObject: two looping music sources crossfaded
 * by volume, a growing pool of reusable emitters for sound effects, and registered MIDI streamers
 * that are pumped every frame. The Instance getter builds the object and calls Initialize, which
 * loads the first sound bank into the streamer and parents the music sources and the emitter
 * holder under the manager. Update applies the static Enabled and BGM_Volume settings and drives
 * the crossfade from an eased value running from 0 to 1. OnAudioFilterRead hands Unity's
 * audio-thread buffer to the streamer once that streamer exists.
 */
using UnityEngine;
using System.Collections.Generic;
using Lunar.Utils;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.MIDI;

namespace Lunar.Audio.Core {
	public class AudioManager : MonoBehaviour {
		public static bool Enabled = true;
		public static float SFX_Volume = 1.0f;
		public static float BGM_Volume = 1.0f;

		private AudioStreamer _streamer;
		public AudioStreamer Streamer {
			get {
				if(_streamer == null)
					_streamer = new AudioStreamer();

				return _streamer;
			}
		}

		private static AudioManager _instance;
		public static AudioManager Instance {
			get {
				// The first access creates the GameObject and runs Initialize, so the music
				// sources, the emitter holder and the crossfade value exist before any caller can
				// use the instance.
				if(_instance == null) {
					GameObject el = new GameObject("AudioManager");
					_instance = el.AddComponent<AudioManager>();
					_instance.Initialize();
				}

				return _instance;
			}
		}

		private Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

		private AudioSource _BGM1;
		private AudioSource _BGM2;
		private AudioSource _currentBGM;
		private AudioSource _otherBGM;
		private string _BGMname;

		private List<AudioEmitter> _emitters = new List<AudioEmitter>();

		private List<MIDIStreamer> _midiStreamers = new List<MIDIStreamer>();

		private bool _crossfading;
		private EaseValue _crossfade;

		private Transform _emittersTransform;

		private Clock _clock;

		/// <summary>
		/// Because 1.0 is listed three times, an evenly drawn index picks unchanged pitch three
		/// times as often as each of the four variations.
		/// </summary>
		private float[] pitches = new float[] { 1.0f, 1.0f, 1.0f, 0.99f, 0.975f, 1.025f, 1.05f };

		private bool Initialize() {
			_clock = new Clock();
			_crossfade = new EaseValue(_clock, 0.0f, null);
			
			//Load in soundbanks
			TextAsset[] soundBanks = Resources.LoadAll<TextAsset>("Banks");
			
			// Only the first bank found is loaded; any others are ignored. If there is no bank,
			// _streamer stays null until something reads Streamer.
			if(soundBanks.Length > 0)
				Streamer.LoadBank(soundBanks[0]);
			else
				Debug.LogWarning("No soundbanks found...");
			
			GameObject BGM1 = new GameObject("BGMA");
			BGM1.transform.SetParent(transform);
			
			_BGM1 = BGM1.AddComponent<AudioSource>();
			_BGM1.loop = true;
			_BGM1.spatialBlend = 0.0f;
			_BGM1.priority = 0;

			GameObject BGM2 = new GameObject("BGMB");
			BGM2.transform.SetParent(transform);

			_BGM2 = BGM2.AddComponent<AudioSource>();
			_BGM2.loop = true;
			_BGM2.spatialBlend = 0.0f;
			_BGM2.priority = 0;

			// A null current source means no track has played yet. ChangeBGM relies on this to
			// start the first track without a crossfade.
			_currentBGM = null;

			// Unity calls OnAudioFilterRead only on objects that carry an AudioSource, so this
			// source lets the streamer's output reach the mixer.
			gameObject.AddComponent<AudioSource>();

			GameObject emitters = new GameObject("Emitters");
			_emittersTransform = emitters.transform;
			_emittersTransform.SetParent(transform);

			return true;
		}

		/// <summary>
		/// The result is cached even when Resources.Load returns null, so a missing clip is looked
		/// up only once and every later call returns null.
		/// </summary>
		public AudioClip FindClip(string name) {
			if(_clips.ContainsKey(name)) {
				return _clips[name];
			}

			AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
			_clips[name] = clip;
			return clip;
		}

		/// <summary>
		/// The first emitter reporting isFree is re-enabled and reused. A new child of Emitters is
		/// created only when none is free, so the pool grows and never shrinks here.
		/// </summary>
		public AudioEmitter CreateEmitter(GameEntity entity) {
			AudioEmitter emitter = null;

			for(int i = 0; i < _emitters.Count; i++) {
				if(_emitters[i].isFree) {
					_emitters[i].enabled = true;
					emitter = _emitters[i];
					break;
				}
			}

			if(emitter == null) {
				GameObject e = new GameObject("Audio");
				e.transform.SetParent(_emittersTransform);
				emitter = e.AddComponent<AudioEmitter>();
				_emitters.Add(emitter);
			}

			emitter.target = entity;
			return emitter;
		}

		public AudioEmitter PlaySFXWithRandomPitch(string name, float volume = 1.0f) {
			float pitch = pitches[MathUtils.RandomInt(0, pitches.Length)];
			return PlaySFX(name, pitch, volume);
		}

		public AudioEmitter PlaySFX(string name, float pitch = 1.0f, float volume = 1.0f) {
			AudioClip clip = FindClip(name);

			AudioEmitter emitter = CreateEmitter(null);
			emitter.Play(name, false, pitch, volume);

			return emitter;
		}

		/// <summary>
		/// From now on Update sends the streamer's due events every frame.
		/// </summary>
		public void AddStreamer(MIDIStreamer streamer) {
			// The Contains check keeps a streamer from being updated twice per frame when it is
			// added more than once.
			if(!_midiStreamers.Contains(streamer))
				_midiStreamers.Add(streamer);
		}

		/// <summary>
		/// Each call alternates between the two sources. The first call selects BGM1 with no
		/// crossfade. The second call selects BGM2 and fades out BGM1. The third call goes back to
		/// BGM1.
		/// </summary>
		public void ChangeBGM(string trackName) {
			_crossfading = _currentBGM != null;

			if(_currentBGM == null || _currentBGM == _BGM2) {
				_currentBGM = _BGM1;
				_otherBGM = _BGM2;
			} else {
				_currentBGM = _BGM2;
				_otherBGM = _BGM1;
			}

			if(_currentBGM == null) {
				Debug.LogWarning("FIXME: Audio...");
				return;
			}

			_BGMname = trackName;

			_currentBGM.clip = Resources.Load<AudioClip>("Music/" + trackName);
			_currentBGM.Play();

			_crossfade.SetValue(0.0f);
			_crossfade.Transition(1.0f, 3.0f, 0.0f, EaseMode.Single, EasingType.Linear);
		}

		/// <summary>
		/// Unlike the other PlaySFX, this needs a non-null entity. It returns null when the
		/// entity's screen position falls outside 0..targetWidth or 0..targetHeight of its canvas.
		/// </summary>
		public AudioEmitter PlaySFX(GameEntity entity, string sfx_name, float pitch = 1.0f, float volume = 1.0f) {
			AudioEmitter emitter = CreateEmitter(entity);

			GraphicCanvas canvas = entity.playerInstance.Canvas;
			GameCamera cam = canvas.Camera;

			float px, py;

			entity.GetScreenPosition(out px, out py, false);
			
			if(px < 0 || py < 0 || px > canvas.targetWidth || py > canvas.targetHeight)
				return null;

			emitter.Play(sfx_name, false, pitch, volume);

			return emitter;
		}

		void Update() {
			for(int i = 0; i < _midiStreamers.Count; i++)
				_midiStreamers[i].Update();

			if(_BGM1 == null || _BGM2 == null)
				return;

			// MIDI streamers above are still updated while disabled; only the two music sources
			// are muted.
			if(AudioManager.Enabled == false) {
				_BGM1.volume = 0.0f;
				_BGM2.volume = 0.0f;
				return;
			}

			// The fade happens in two halves rather than overlapping. While t is below 0.5 the old
			// track drops from full volume to silence; from 0.5 the new track rises. For example,
			// t=0.25 gives the old source 0.5×BGM_Volume, and t=0.75 gives the new source
			// 0.5×BGM_Volume.
			if(_crossfading) {
				float t = _crossfade.Value;

				if(t >= 1.0f) {
					t = 1.0f;
					_crossfading = false;
				}

				if(t < 0.5f) {
					_currentBGM.volume = 0.0f;
					_otherBGM.volume = (1.0f - (t * 2.0f)) * BGM_Volume;
				} else {
					_currentBGM.volume = ((t - 0.5f) * 2.0f) * BGM_Volume;
					_otherBGM.volume = 0.0f;
				}
			} else if(_currentBGM != null) {
				// Reapplied every frame, so a change to BGM_Volume is heard immediately. The other
				// source stays at the 0 set when the fade ended.
				_currentBGM.volume = BGM_Volume;
			}
		}

		void OnAudioFilterRead(float[] data, int channels) {
			// This runs on the audio thread and does nothing until the streamer has been created.
			if(_streamer == null)
				return;
			
			_streamer.OnAudioFilterRead(data, channels);
		}
	}
}
