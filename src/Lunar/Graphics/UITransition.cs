/*
 * Runs a two-phase fade for a canvas. Fade picks a style texture, which is loaded from Resources
 * once per style and shared by all instances through a static cache. It then eases Value from 0 to
 * 1, calls onFinished, and eases back to 0. The ease only advances when Value or Update reads it.
 */
using Lunar.Core;
using Lunar.Utils;
using UnityEngine;
using System.Collections.Generic;

namespace Lunar.Graphics
{
	public class UITransition
	{
		private GraphicCanvas _owner;

		private Texture2D _texture;

		private EaseValue _value;

		private static Dictionary<TransitionStyle, Texture2D> _transitionTextures = new Dictionary<TransitionStyle, Texture2D>();


		public UITransition(GraphicCanvas owner)
		{
			_owner = owner;
		}

		public Texture2D Texture
		{
			get
			{
				// While no ease is running, Texture falls back to Unity's white texture.
				if (Active)
					return _texture;
				return Texture2D.whiteTexture;
			}
		}

		private void PrepareEase()
		{
			if (_value == null)
				_value = new EaseValue(_owner.clock, 0f, null);
		}

		public float Value
		{
			get
			{
				PrepareEase();
				return _value.GetValue();
			}
		}

		public bool Active
		{
			get
			{
				// Active stays false until the first Fade or Value read creates the ease.
				return _value != null && _value.Active;
			}
		}

		private TransitionStyle _style;

		public TransitionStyle Style { get { return _style; } }

		private void SetStyle(TransitionStyle style)
		{
			_style = style;
			if (!_transitionTextures.ContainsKey(_style))
			{
				_transitionTextures[_style] = Resources.Load<Texture2D>("Textures/Fades/" + _style.ToString().ToLower());
			}
			_texture = _transitionTextures[_style];
		}


		public void Fade(TransitionStyle style, float duration, TweenCallback onFinished)
		{
			SetStyle(style);

			// Force same times. Multiply by 2 for final value. The other part is to decrease from 1 to 0.
			duration *= 0.5f;

			PrepareEase();
			_value.SetValue(0f);
			// For example, a duration of 2 gives 1 second rising to 1, then onFinished runs at the
			// peak, followed by 1 second falling back to 0.
			_value.Transition(1.0f, duration, 0f, EaseMode.Single, EasingType.Linear).SetCallback(TweenCallbackPhase.Finish, () =>
			{
				onFinished();
				// Start animating it backwards
				_value.Transition(0.0f, duration, 0f, EaseMode.Single, EasingType.Linear);
			});
		}

		public void Update()
		{
			if (_value != null)
				_value.GetValue(); // This just triggers the ease
		}
	}
}
