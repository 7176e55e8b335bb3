/*
 * Plays a set of looping sample tracks in bars, asking each track's controller callback for its
 * parameters (sample, volume) at the start of every bar. AddTrack registers tracks, Play starts
 * the first bar, and Update must be called every frame. Update starts a new bar once the longest
 * playing loop has run out, and between bars it reapplies volumes while an intensity blend or a
 * volume fade is running. SetIntensity crossfades from the old parameters to the new ones over
 * what is left of the current bar, and Stop releases every emitter.
 */
using UnityEngine;
using Lunar.Audio;
using Lunar.Utils;
using Lunar.MIDI;
using System.Collections.Generic;
using Lunar.Audio.Core;

namespace Lunar.Music {
	public class DynamicMusic {
		
		private EaseValue		 _volume = null;
		private DynamicMusicIntensity _currentIntensity = DynamicMusicIntensity.Medium;
		private DynamicMusicIntensity _previousIntensity = DynamicMusicIntensity.Medium;
		private System.Func<int,int>	_transposeCallback = null;
		private bool _blending = false;
		private bool _fading = false;
		private float _blendTime = 0.0f;
		private float _blendDuration = 0.0f;
		public bool isBlending { get { return _blending; } }

		private int _barNote = 0;

		private List<DynamicMusicTrack> _tracks = new List<DynamicMusicTrack>();
		
		private bool _playing = false;
		
		// Bar Data
		private float barLength = 0.0f;
		private float barTime = 0.0f;
		private int barID = 0;
		
		//---------------------------------------------------------------------------
		
		//---------------------------------------------------------------------------
		public DynamicMusic( Clock clock ) {
			_volume = new EaseValue(clock,1.0f);
		}

		//---------------------------------------------------------------------------
		public void FadeVolume(float volume, TweenCallback callback = null) {
			// _fading makes Update keep reapplying the eased volume mid-bar; otherwise the new
			// level would only be heard at the next bar.
			_volume.Transition(volume, 0.5f);
			_fading = true;
			if(callback != null) {
				_volume.OnFinish( callback );
			}
		}

		//---------------------------------------------------------------------------
		public void SetTransposeCallback( System.Func<int,int> callback ) {
			_transposeCallback = callback;
		}

		//---------------------------------------------------------------------------
		public DynamicMusicIntensity intensity { get { return _currentIntensity; } set { SetIntensity(value); } }
		public void SetIntensity( DynamicMusicIntensity intensity ) {
			if(_currentIntensity == intensity) return;

			// Before the first bar there is nothing to blend from, so both intensities take the
			// new value.
			if(_playing == false) {
				_previousIntensity = intensity;
				_currentIntensity = intensity;
				return;
			}
			
			_previousIntensity = _currentIntensity;
			_currentIntensity = intensity;
			
			_blending = true;
			_blendTime = Time.time;
			// The blend ends exactly at the bar boundary: with a 4 s bar and 1.5 s elapsed, it
			// runs for 2.5 s, and NewBar then takes over.
			_blendDuration = barLength - (Time.time - barTime);
			
			for(int i = 0; i < _tracks.Count; ++i ) {
				DynamicMusicTrack track = _tracks[i];
				// The old parameters are kept so Update can interpolate volume from them.
				track.lastParams = track.curParams;
				track.controller( i, barID, _currentIntensity, ref track.curParams );
			}
		}
		//---------------------------------------------------------------------------
		public void Play() {
			// NewBar increments first, so the first bar gets ID 0.
			barID = -1;
			NewBar();
		}
		//---------------------------------------------------------------------------
		public void Stop() {
			_playing = false;
			for(int i = 0; i < _tracks.Count; ++i) {
				if(_tracks[i].emitter != null) ReleaseTrack( _tracks[i] );
			}
		}
		//---------------------------------------------------------------------------
		public void AddTrack( bool isPercussion, TrackControllerDelegate controller ) {
			DynamicMusicTrack newTrack = new DynamicMusicTrack();
			newTrack.controller = controller;
			newTrack.isPercussion = isPercussion;
			_tracks.Add (newTrack);
		}
		//---------------------------------------------------------------------------
		public void Update() {
			// barLength is only set by NewBar from the tracks it emitted, so nothing advances
			// until then.
			if(barLength <= 0 || _playing == false) return;
			
			float fade = _volume.GetValue();
			
			float barPassed = Time.time - barTime;
			
			if(barPassed >= barLength) {
				NewBar();
			} else if(_blending || _fading ) {
				// The frame the fade ends still applies its last value.
				_fading = _volume.Active;
				
				// For example, 1 s into a 2.5 s blend, blendPct is 0.4.
				float blendPct = (Time.time - _blendTime) / _blendDuration;					
				
				for(int i = 0; i < _tracks.Count; ++i) {
					DynamicMusicTrack track = _tracks[i];
					
					// The controller is asked again each frame and its volume rescaled by fade and
					// music volume, because curParams is overwritten here.
					track.controller( i, barID, _currentIntensity, ref track.curParams );
					
					track.curParams.volume *= fade;
					track.curParams.volume *= AudioManager.BGM_Volume;

					// When only fading, the current volume is used without interpolation.
					float targetVolume = (_blending) ? MathUtils.Lerp( track.lastParams.volume, track.curParams.volume, blendPct ) : track.curParams.volume;
					
					if(track.emitter == null) {
						// A silent track without an emitter is not started; it waits for a frame
						// where its volume rises above zero.
						if(targetVolume <= 0) continue;
						EmitTrack( track, targetVolume );
					} else {
						track.emitter.SetVolume( targetVolume );
					}
				}
			}
		}
		//---------------------------------------------------------------------------
		private void EmitTrack( DynamicMusicTrack track, float targetVolume ) {
			track.emitter = AudioManager.Instance.PlaySFX( "Loops/"+track.curParams.sampleName, track.GetPitch(_barNote), targetVolume );
			if(track.emitter != null) {
				track.emitter.SetReserve(true);
				// The loops are music: BGM_Volume alone scales them, not the effects' SFX_Volume.
				track.emitter.SetVolume( targetVolume );
			}
		}
		//---------------------------------------------------------------------------
		private void ReleaseTrack( DynamicMusicTrack track ) {
			// Stopped and no longer reserved, the emitter goes back to the manager's pool.
			track.emitter.Stop();
			track.emitter.SetReserve(false);
			track.emitter = null;
		}
		//---------------------------------------------------------------------------
		private void NewBar() {
			// The fade level is sampled once for the whole bar.
			float fade = _volume.GetValue();
			
			barTime = Time.time;
			barLength = 0.0f;
			barID++;
			
			// Any blend is over once a new bar begins.
			_blending = false;
			
			if(_transposeCallback != null) {
				_barNote = _transposeCallback(barID);
			} else {
				_barNote = 0;
			}
			
			for(int i = 0; i < _tracks.Count; ++i) {
				DynamicMusicTrack track = _tracks[i];
				
				track.lastParams = track.curParams;
				track.controller( i, barID, _currentIntensity, ref track.curParams );
				track.curParams.volume *= AudioManager.BGM_Volume;
				track.curParams.volume *= fade;
				
				var curParams = track.curParams;
				// Skipped tracks keep whatever emitter they had; it is neither restarted nor
				// released here.
				if( curParams.volume <= 0 || string.IsNullOrEmpty(curParams.sampleName) ) {
					continue;
				}

				float pitch = track.GetPitch( _barNote );
				
				// We are changing samples, or starting anew
				if (track.emitter != null && track.emitter.GetComponent<AudioSource>().clip == AudioManager.Instance.FindClip( "Loops/"+curParams.sampleName ) ) {
					// The same clip is restarted in place instead of releasing and reacquiring an
					// emitter.
					track.emitter.Restart( track.GetPitch(_barNote), track.curParams.volume);
					track.emitter.SetVolume( track.curParams.volume );
				} else {
					if(track.emitter != null) ReleaseTrack( track );
					EmitTrack ( track, curParams.volume );
				}

				// A pitched loop plays faster: a 3 s loop at pitch 1.5 lasts 2 s. The bar lasts as
				// long as the longest loop.
				barLength = MathUtils.Max(barLength, track.emitter.duration / pitch );
			}
			
			// Setting this only after the first bar lets SetIntensity skip blending until playback
			// has begun.
			_playing = true;
		}
	}
}
