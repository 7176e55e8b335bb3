/*
 * Base for a player's screen view, a PlayerBehaviour that is shown and hidden by toggling its
 * GameObject. The first Show runs one-time setup through Prepare and the overridable Initialize,
 * before OnShow. Every Show records the time and asks the sprite bank to rebuild its atlas. On
 * Start, a view makes itself the player's activity if the player has none.
 */
using Lunar.Graphics;
using Lunar.Sprites;
using UnityEngine;

namespace Lunar.Core {
	public abstract class GameView : PlayerBehaviour {
		float	_showTime = 0;
		bool 	_initialized = false;

		protected GameView() : base() {}

		public float ShowTime {
			get { return _showTime; }
		}

		public GraphicCanvas canvas {
			get {
				return playerInstance.Canvas;
			}
		}

		protected void Start() {
			if(playerInstance != null && playerInstance.CurrentActivity == null)
				playerInstance.SetActivity(this);
		}

		public virtual CanvasRenderMode GetRenderMode() {
			return CanvasRenderMode.Render2D;
		}

		public void Hide() {
			gameObject.SetActive(false);
			OnHide();
		}

		public void Show() {
			gameObject.SetActive(true);
			if(!_initialized) {
				_initialized = true;
				Prepare();
				Initialize();
			}
			_showTime = Time.time;
			OnShow();

			SpriteBank.Instance.TryRebuildAtlas();
		}

		void Prepare() {
		}

		protected virtual void Update() {
		}
		
		protected virtual void Initialize() {}

		
		public virtual void OnShow() {}
		public virtual void OnHide() {}

		public virtual void Render(ref RenderAttributes attr) {}
	}
}
