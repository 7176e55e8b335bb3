using UnityEngine;
using Lunar.Graphics;
using Lunar.Input;
using Lunar.Utils;

namespace Lunar.Core {
	/// <summary>
	/// The root object of one local player: its clock, state, input, palette lights, canvas and the
	/// activity (GameView) shown on that canvas. GameManager creates one per player.
	/// </summary>
	public class PlayerInstance : MonoBehaviour {
		private int _id;
		private Clock _clock;
		private PlayerState _state = new PlayerState();
		private PlayerInputScheme _input;
		private LightManager _lightManager;
		private GraphicCanvas _canvas;
		private GameView _currentActivity;

		public int ID {
			get { return _id; }
			set { _id = value; }
		}

		public Clock clock {
			get { return _clock; }
		}

		public PlayerState State {
			get { return _state; }
		}

		/// <summary>
		/// Player 0 plays with the keyboard, the others with their gamepad.
		/// </summary>
		public PlayerInputScheme Input {
			get {
				if (_input == null) {
					_input = new PlayerInputScheme(_id == 0 ? PlayerInputMethod.WASD | PlayerInputMethod.Arrow_Keys | PlayerInputMethod.Mouse : (PlayerInputMethod)((int)PlayerInputMethod.Gamepad_1 << (_id - 1)));
				}
				return _input;
			}
		}

		public LightManager LightManager {
			get { return _lightManager; }
		}

		public GraphicCanvas Canvas {
			get { return _canvas; }
		}

		public GameCamera Camera {
			get { return _canvas != null ? _canvas.Camera : null; }
		}

		public GameView CurrentActivity {
			get { return _currentActivity; }
		}

		private void Awake() {
			_clock = new Clock();
			_lightManager = new LightManager(_clock);
		}

		/// <summary>
		/// Binds the canvas to this player: it moves under the player's object, so its widgets and
		/// views find this player.
		/// </summary>
		public void SetCanvas(GraphicCanvas canvas) {
			_canvas = canvas;
			if (canvas != null) {
				canvas.transform.SetParent(transform);
			}
		}

		/// <summary>
		/// Hides the current activity and shows the new one.
		/// </summary>
		public void SetActivity(GameView view) {
			if (_currentActivity == view) {
				return;
			}
			if (_currentActivity != null) {
				_currentActivity.Hide();
			}
			_currentActivity = view;
			if (view != null) {
				view.Show();
			}
		}
	}
}
