/*
 * Holds a 2D camera position that either snaps to a target entity or chases it, plus a shake
 * offset driven by an eased amount. While the game is playing, Update first moves the camera
 * toward the target, then recomputes the shake direction and vibrates the active input device by
 * the same amount. In Static mode the camera places the target at the view centre in 2D. In
 * Dynamic mode the camera moves only when the target, pushed ahead along its facing direction,
 * leaves an inner box of the view. Setting Target or calling CenterOnTarget jumps straight to the
 * target.
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.Utils;
using Lunar.Input;

namespace Lunar.Core {
	[System.Serializable]
	public class GameCamera {
		[SerializeField] float _X = 0;
		[SerializeField] float _Y = 0;

		Vector2		_shakeDir = Vector2.zero;
		/// <summary>
		/// Eases toward the amount given to Shake. It is built on the canvas clock, so the
		/// constructor dereferences the canvas and needs a non-null one.
		/// </summary>
		EaseValue	_shakeAmmount = null;
		GraphicCanvas _canvas;

		GameEntity _target = null;
		/// <summary>
		/// Holds the previous frame's step, which is blended into the next step to smooth the
		/// chase.
		/// </summary>
		Vector2 _lastDelta = Vector2.zero;
		bool _shakeUI = false;
		
		public float		chaseSpeed = 1.0f;
		public CameraMode	mode = CameraMode.Dynamic;

		
		public GameCamera(GraphicCanvas canvas) {
			_canvas 		= canvas;
			_shakeAmmount	= new EaseValue(canvas.clock, 0);
		}

		public float X {
			get { return _X; }
			set {
				if(_X == value)
					return;
				_X = value;
			}
		}

		public float Y {
			get { return _Y; }
			set {
				if(_Y == value)
					return;
				_Y = value;
			}
		}

		public Vector2 ShakeDir {
			get { return _shakeDir; }
		}

		public GameEntity Target {
			get { return _target; }
			set {
				if(_target == value)
					return;
				// Assigning a different target jumps the camera to it at once instead of chasing
				// it. Assigning the same target again does nothing.
				_target = value;
				CenterOnTarget();
			}
		}

		public void Update() {
			// Outside play mode nothing moves and nothing vibrates.
			if(!Application.isPlaying)
				return;
			
			if(_target != null) {
				UpdateTarget();
			}
			UpdateShake();
		}

		private void UpdateShake() {
			float ammount = _shakeAmmount.Value;
			if(ammount == 0) {
				_shakeDir = Vector2.zero;
			}
			else {
				// Perlin noise sampled along time gives an angle that wanders smoothly. The length
				// of the offset always equals the current amount.
				float angle	= Mathf.PerlinNoise(Time.time * 20, 0.5f) * Mathf.PI * 2;
				_shakeDir.x	= Mathf.Cos(angle) * ammount;
				_shakeDir.y = Mathf.Sin(angle) * ammount;
			}

			InputDevice device = InputManager.ActiveDevice;
			// The vibration strength is sent every update, including zero when no shake is
			// running.
			device.Vibrate(ammount);
		}

		private void UpdateTarget() {
			if(mode == CameraMode.Static) {
				float x, y;
				_target.GetPosition(out x, out y);
				X = x;
				Y = y;
				if(_canvas.renderMode == CanvasRenderMode.Render2D) {
					// The value 0.0625 is 1/16 unit per pixel. A 320x256 canvas therefore shifts
					// the camera by 160*0.0625 = 10 and 128*0.0625 = 8 units, which puts the
					// target at the view centre.
					float unitsPerPixel = 0.0625f;
					X -= _canvas.targetWidth / 2 * unitsPerPixel;
					Y -= _canvas.targetHeight / 2 * unitsPerPixel;

				}
			} else {
				Vector2 delta = Vector2.zero;
				
				delta = GetDeltaForTarget(_target);
				// Only the direction of the offset is kept. The step is a unit vector times
				// deltaTime times 4*chaseSpeed, so the chase speed does not depend on distance.
				// The step then moves 1/8 of the way from the last step toward this one.
				if(delta.sqrMagnitude > 0) {
					delta.Normalize();
					delta *= Time.deltaTime;
					delta *= chaseSpeed * 4;
					delta =	Vector2.Lerp(_lastDelta, delta, 0.125f);
					X += delta.x;
					Y += delta.y;
				}
				// The step is stored even when it is zero, so after a stop the next chase eases in
				// from rest at 1/8 speed.
				_lastDelta = delta;
			}
		}

		/// <summary>
		/// Returns how far, on each axis, the look-ahead point lies outside the view's inner box.
		/// Returns zero when the point is inside.
		/// </summary>
		private Vector2 GetDeltaForTarget(GameEntity target) {
			float x, y;
			target.GetPosition(out x, out y);
			x -= X;
			y -= Y;
			float clampFactor = 3f; 
			float dirFactor = 3f;


			float dX, dY;
			target.GetDirection(out dX, out dY);

			// The look-ahead point is the target's position relative to the camera, pushed 3 units
			// along the target's direction, so the camera leads the target.
			x += dirFactor * dX;
			y += dirFactor * dY;

			Vector2 delta = Vector2.zero;
			float l, t, r, b;
			switch (_canvas.renderMode) {
				case CanvasRenderMode.Render2D: {
					l = 0;
					t = 0;
					// In 2D the box spans the canvas in 16-pixel units from the camera origin. For
					// example, a 320x256 canvas gives a box of 0..20 by 0..16.
					float camSnapFactor = 16;
					r = _canvas.targetWidth / camSnapFactor;
					b = _canvas.targetHeight / camSnapFactor;
					break;
				}
				case CanvasRenderMode.Render3D: {
					Camera tempCam = _canvas.camera3D;
					float camHeight = tempCam.transform.position.y;
					// Computes the frustum height at a distance equal to the camera's y position.
					// The box is centred on the camera, divided by 10 and halved.
					float vHeight = 2.0f * camHeight * Mathf.Tan(tempCam.fieldOfView * 0.5f * Mathf.Deg2Rad);
					float vWidth = vHeight * tempCam.aspect;
					const float PIXELS_PER_UNIT = 10; 
					const float CAM_FACTOR = 0.5f; 
					l = -(vWidth / PIXELS_PER_UNIT) * CAM_FACTOR;
					t = -(vHeight / PIXELS_PER_UNIT) * CAM_FACTOR;
					r = vWidth / PIXELS_PER_UNIT * CAM_FACTOR;
					b = vHeight / PIXELS_PER_UNIT * CAM_FACTOR;

					break;
				}
				default: {
					// Any other render mode never moves the camera.
					return (Vector2) Vector3.zero;
				}
			} 
			// Shrinks the box by 3 units on every side. In the 2D example x must stay within
			// 3..17, so x = 19 gives an offset of 19 - 17 = 2.
			l += clampFactor;
			t += clampFactor;
			r -= clampFactor;
			b -= clampFactor;
			
			
			if(x < l) {
				delta.x = x - l;
			} else if(x > r) {
				delta.x = x - r;
			}
			
			if(y < t) {
				delta.y = y - t;
			} else if(y > b) {
				delta.y = y - b;
			}
			return delta;
		}
		
		public bool shouldShakeUI {
			get { return _shakeUI; }
		}
		
		#region UI Actions
		public void Shake(float ammount, float duration, bool affectsUI=false) {
			_shakeUI = affectsUI;
			// Eases linearly from the current amount to the given one over the given duration. The
			// UI flag is replaced on every call.
			_shakeAmmount.Transition(ammount, duration)
				.SetType(EasingType.Linear);
		}
		#endregion

		public void CenterOnTarget() {
			if(_target == null)
				return;
			_target.GetPosition(out _X, out _Y);
			if(_canvas.renderMode == CanvasRenderMode.Render2D) {
				// Writes the fields directly, bypassing the setters. A 320-wide target gives 320 /
				// 16 * 0.5 = 10 units, centring the target as static mode does.
				_X -= _canvas.targetWidth		/ 16 * 0.5f;
				_Y -= _canvas.targetHeight	/ 16 * 0.5f;
			}
		}
	}
}
