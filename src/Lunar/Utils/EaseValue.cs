using System.Collections.Generic;

namespace Lunar.Utils
{
	/// <summary>
	/// A float that eases to a target over time. It is evaluated lazily against its clock (or
	/// Time.time without one): each read advances it, runs the change callback when the value
	/// differs from the last one, and the first read after the end runs the finish callbacks once.
	/// </summary>
	public class EaseValue
	{
		private readonly Clock _clock;
		private readonly TweenCallback _onChange;
		private float _value;
		private float _from, _to, _startTime, _duration;
		private EaseMode _mode;
		private EasingType _type;
		private bool _active, _started;
		private List<TweenCallback> _onStart = new List<TweenCallback>();
		private List<TweenCallback> _onFinish = new List<TweenCallback>();

		public EaseValue(Clock clock, float value = 0f, TweenCallback onChange = null)
		{
			_clock = clock;
			_value = value;
			_onChange = onChange;
		}

		private float Now => _clock != null ? _clock.time : UnityEngine.Time.time;

		public float Value
		{
			get => GetValue();
			set => SetValue(value);
		}

		/// <summary>
		/// True while a transition runs or waits for its delay.
		/// </summary>
		public bool Active
		{
			get
			{
				GetValue();
				return _active;
			}
		}

		/// <summary>
		/// Sets the value at once and runs the change callback, ending any transition without its
		/// callbacks.
		/// </summary>
		public void SetValue(float value)
		{
			_active = false;
			_onStart.Clear();
			_onFinish.Clear();
			_value = value;
			_onChange?.Invoke();
		}

		/// <summary>
		/// Eases from the current value to <paramref name="to"/> over duration seconds, after delay.
		/// Dual goes to the target and back to the start within the duration. Replaces a running
		/// transition and its callbacks.
		/// </summary>
		public EaseValue Transition(float to, float duration, float delay = 0f, EaseMode mode = EaseMode.Single, EasingType type = EasingType.Linear)
		{
			_from = GetValue();
			_to = to;
			_startTime = Now + delay;
			_duration = duration;
			_mode = mode;
			_type = type;
			_active = true;
			_started = false;
			_onStart = new List<TweenCallback>();
			_onFinish = new List<TweenCallback>();
			return this;
		}

		public EaseValue SetType(EasingType type)
		{
			_type = type;
			return this;
		}

		public EaseValue SetCallback(TweenCallbackPhase phase, TweenCallback callback)
		{
			if (callback != null) (phase == TweenCallbackPhase.Start ? _onStart : _onFinish).Add(callback);
			return this;
		}

		public EaseValue OnFinish(TweenCallback callback)
		{
			return SetCallback(TweenCallbackPhase.Finish, callback);
		}

		public float GetValue()
		{
			if (!_active) return _value;

			float time = Now;
			if (time < _startTime) return _value;

			if (!_started)
			{
				_started = true;
				foreach (var callback in _onStart) callback();
				if (!_active) return _value;
			}

			float t = _duration > 0f ? (time - _startTime) / _duration : 1f;
			if (t >= 1f)
			{
				// Ended: the callbacks may start a new transition, which brings its own lists.
				_active = false;
				var callbacks = _onFinish;
				_onFinish = new List<TweenCallback>();
				Change(_mode == EaseMode.Dual ? _from : _to);
				foreach (var callback in callbacks) callback();
				return _value;
			}

			if (_mode == EaseMode.Dual) t = t < 0.5f ? t * 2f : 2f - t * 2f;
			Change(_from + (_to - _from) * Tweening.GetEase(t, _type));
			return _value;
		}

		private void Change(float value)
		{
			if (value == _value) return;
			_value = value;
			_onChange?.Invoke();
		}
	}
}
