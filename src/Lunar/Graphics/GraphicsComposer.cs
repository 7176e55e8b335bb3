using UnityEngine;
using System.Collections.Generic;
using Lunar.Core;
using Lunar.Utils;

namespace Lunar.Graphics
{
	/// <summary>
	/// This is the central graphics engine that handles all rendering to final output(s), including cleanup and postprocessing effects.
	/// It manages several output components that are associated with game camera(s).
	/// </summary>
	public class GraphicsComposer : MonoBehaviour
	{
		public bool showFPS;

		/// <summary>
		/// One output per canvas; CreateOutput replaces the entry for a canvas, and a lookup for a
		/// canvas without an output throws KeyNotFoundException.
		/// </summary>
		private Dictionary<GraphicCanvas, ComposerOutput> _outputs = new Dictionary<GraphicCanvas, ComposerOutput>();

		/// <summary>
		/// Outside play mode Initialize leaves the camera unassigned, so this returns null and each
		/// read repeats the editor cleanup.
		/// </summary>
		public Camera Camera
		{
			get
			{
				if (_camera == null)
					Initialize();
				return _camera;
			}
		}

		private Camera _camera;
		private bool _playing; // If true, we are playing in Unity
		private float deltaTime;

		private void Start()
		{
			if (_camera == null)
				Initialize();
		}

		private void Initialize()
		{
			transform.position = Vector3.zero;
			transform.localScale = Vector3.one;

			_playing = Application.isPlaying;

			// Cleanup the view in editor mode
			if (!_playing)
			{
				// Children are collected first because destroying them while enumerating the
				// transform would change the collection being walked.
				var children = new List<GameObject>();
				foreach (Transform child in transform)
					children.Add(child.gameObject);

				children.ForEach(child => DestroyImmediate(child));
			}
			else
			{
				var cameraGO = gameObject;

				_camera = cameraGO.GetComponent<Camera>();
				if (_camera == null)
					_camera = cameraGO.AddComponent<Camera>();
				cameraGO.transform.position = Vector3.zero;
				cameraGO.transform.localScale = Vector3.one;

				// We need an audio listener too
				cameraGO.AddComponent<AudioListener>();

				// Set up the camera
				_camera.orthographic = true;
				// Half the screen height makes one world unit equal one screen pixel; integer
				// division drops the half, e.g. 1081 gives 540.
				_camera.orthographicSize = Screen.height / 2;
				_camera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				// Only layer 0 is rendered.
				_camera.cullingMask = 1;

				_camera.backgroundColor = Color.black;
				_camera.clearFlags = CameraClearFlags.SolidColor;
				// The output quads sit at z = 50, inside this 1..1000 range.
				_camera.nearClipPlane = 1f;
				_camera.farClipPlane = 1000f;
				_camera.useOcclusionCulling = false;
				_camera.transparencySortMode = TransparencySortMode.Orthographic;
			}
		}

		private void Update()
		{
			// Re-initialises when the editor enters or leaves play mode.
			if (Application.isPlaying != _playing)
				Initialize();

			// Smoothed frame time: each frame moves 10% toward the latest value, e.g. 0.016 and a
			// 0.026 frame give 0.017.
			deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
		}

		public ComposerOutput CreateOutput(GraphicCanvas canvas)
		{
			// Outputs are found by player ID, so a second call for the same player reuses and
			// reinitialises the existing child.
			string name = "Output_" + canvas.playerInstance.ID;

			var childTransform = transform.FindChild(name);
			GameObject outputGO;
			if (childTransform == null)
			{
				outputGO = new GameObject(name);
				outputGO.transform.SetParent(transform);
				outputGO.transform.localPosition = Vector3.zero;
			}
			else
				outputGO = childTransform.gameObject;

			// With the camera at the origin and one unit per pixel, this puts the output's origin
			// on the screen's bottom-left pixel, e.g. (-960, -540) at 1920x1080.
			outputGO.transform.position = new Vector3(-Screen.width / 2, -Screen.height / 2, 0.0f);

			var output = outputGO.GetComponent<ComposerOutput>();
			if (output == null)
				output = outputGO.AddComponent<ComposerOutput>();
			
			output.canvas = canvas;
			output.Initialize();
			_outputs[canvas] = output;
			return output;
		}


		/// <summary>
		/// Converts the screen space coordinate into local canvas space cooridinates.
		/// This uses the last rendered frame, so it can be out of sync!
		/// </summary>
		/// <param name="inputPos">Screen space coordinates (mouse, tap, etc.)</param>
		/// <param name="canvas">The target GraphicCanvas that we want to use</param>
		/// <param name="x">X coordinates in canvas space.</param>
		/// <param name="y">Y coordinates in canvas space.</param>
		public void ConvertScreenToLocal(Vector2 inputPos, GraphicCanvas canvas, out int x, out int y)
		{
			// Uses the layout from that output's last Update.
			_outputs[canvas].ConvertScreenToLocal(inputPos, out x, out y); // Send it to our output
		}

		/// <summary>
		/// Runs after this camera renders, so this component must sit on the camera's object.
		/// </summary>
		private void OnPostRender()
		{
			foreach (var kvp in _outputs)
			{
				var _canvas = kvp.Value.canvas;
				// Unity null also covers a destroyed canvas.
				if (_canvas == null)
					continue;
				var output = _canvas.OutputTexture;
				if (output != null)
					output.DiscardContents(); // We are done with rendering, clear it so that future writes are faster
			}
		}
	}

	/// <summary>
	/// This is one output, there can be more than one. This individual output just takes our input texture and draws it to screen.
	/// The shader can then use this as an input into further render effects.
	/// </summary>
	public class ComposerOutput : MonoBehaviour
	{
		public GraphicCanvas canvas;

		private Mesh _mesh;
		private Material _material;
		private MeshRenderer _meshRenderer;
		private GraphicsOutputShaderDelegate _handler;

		private int _playerID;

		private float finalWidth;
		private float finalHeight;
		private float padX;
		private float padY;

		private void Start()
		{
		}

		/// <summary>
		/// The quad stays 300x300 local units; Update never resizes it, and size and padding only
		/// reach the shader through _Size.
		/// </summary>
		public void Initialize()
		{
			// Create our drawing quad

			var worldVertices = new Vector3[4];
			var uv = new Vector2[4];
			var triangles = new int[6];
			var z = 50f; // Distance in pixels from camera. Too small and we may run into clipping issues. Too high and we get scaling issues. 50 works great.

			worldVertices[0] = new Vector3(0, 0, z);
			worldVertices[1] = new Vector3(0 + 300, 0, z);
			worldVertices[2] = new Vector3(0 + 300, 0 + 300, z);
			worldVertices[3] = new Vector3(0, 0 + 300, z);

			uv[0] = new Vector2(0.0f, 0.0f);
			uv[1] = new Vector2(1.0f, 0.0f);
			uv[2] = new Vector2(1.0f, 1.0f);
			uv[3] = new Vector2(0.0f, 1.0f);

			// Triangles 2-1-0 and 0-3-2 wind clockwise as seen from the camera, which Unity treats
			// as the front face; reversing them lets back-face culling drop the quad.
			triangles[0] = 2;
			triangles[1] = 1;
			triangles[2] = 0;
			triangles[3] = 0;
			triangles[4] = 3;
			triangles[5] = 2;

			_mesh = new Mesh();
			_mesh.vertices = worldVertices;
			_mesh.uv = uv;
			_mesh.triangles = triangles;


			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null)
				filter = gameObject.AddComponent<MeshFilter>();
			filter.mesh = _mesh;

			// Create mesh shader

			if (_meshRenderer == null)
			{
				_meshRenderer = GetComponent<MeshRenderer>();
				if (_meshRenderer == null)
					_meshRenderer = gameObject.AddComponent<MeshRenderer>();
			}

			_meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			_meshRenderer.receiveShadows = false;
			// Must follow the renderer setup, because SetShader assigns the material to it.
			SetShader("Sprites/Composer");
		}

		public void SetShader(string shaderName, GraphicsOutputShaderDelegate handler = null)
		{
			Shader shader = Shader.Find(shaderName);
			// On a missing shader the previous material and handler stay in place.
			if (shader == null)
			{
				Debug.LogError("Could not find shader: " + shaderName);
				return;
			}
			if (_material != null)
				DestroyImmediate(_material);
			_material = new Material(shader);
			_material.hideFlags = (HideFlags.DontSave);
			_meshRenderer.material = _material;

			// Passing no handler clears any earlier one.
			_handler = handler;
		}

		public int playerID
		{
			get
			{
				return _playerID;
			}
		}

		private void Update()
		{
			int refScale = GameManager.ReferenceScale;

			var instance = canvas.playerInstance;

			_playerID = instance.ID;

			// E.g. a 320x180 canvas at reference scale 3 fills 960x540 screen pixels.
			finalWidth = canvas.targetWidth * refScale;
			finalHeight = canvas.targetHeight * refScale;

			int hCount = GameManager.horizontalPlayerCount;
			int vCount = GameManager.verticalPlayerCount;

			float widthSum = finalWidth * hCount;
			float heightSum = finalHeight * vCount;

			// Centres the whole grid of views; negative when the grid is wider or taller than the
			// screen.
			padX = (Screen.width - widthSum) * 0.5f;
			padY = (Screen.height - heightSum) * 0.5f;

			int collumnID = 0;
			int rowID = 0;

			// Row 0 is the bottom, since screen y grows upward. Vertical: with two players, player
			// 0 is on the right; with three or four, 0 is bottom-right, 1 top-right, 2
			// bottom-left, 3 top-left. Horizontal: with two, player 0 is on top; with three or
			// four, 0 is top-left, 1 top-right, 2 bottom-left, 3 bottom-right. Other counts or IDs
			// stay in the bottom-left cell.
			if (GameManager.Instance.screenSplitMode == ScreenSplitMode.Vertical)
			{
				switch (GameManager.PlayerCount)
				{
					case 2:
						{
							if (playerID == 0)
							{
								collumnID = 1;
							}
						}
						break;
					case 3:
					case 4:
						{
							switch (playerID)
							{
								case 0:
									collumnID = 1;
									break;
								case 1:
									collumnID = 1;
									rowID = 1;
									break;
								case 2:
									rowID = 0;
									break;
								case 3:
									rowID = 1;
									break;
							}
						}
						break;
				}
			}
			else
			{
				switch (GameManager.PlayerCount)
				{
					case 2:
						{
							if (playerID == 0)
							{
								rowID = 1;
							}
						}
						break;
					case 3:
					case 4:
						{
							switch (playerID)
							{
								case 0:
									rowID = 1;
									break;
								case 1:
									collumnID = 1;
									rowID = 1;
									break;
								case 2:
									collumnID = 0;
									break;
								case 3:
									collumnID = 1;
									break;
							}
						}
						break;
				}
			}

			// From here padX and padY are this view's bottom-left screen pixel, which
			// ConvertScreenToLocal relies on.
			padX += collumnID * finalWidth;
			padY += rowID * finalHeight;

			// Using actual camera position
			var camera = instance.Camera;

			float xFrac = MathUtils.Frac(camera.X);
			float yFrac = MathUtils.Frac(camera.Y);

			xFrac = Mathf.Round(xFrac);
			yFrac = Mathf.Round(yFrac);
			int intOffX = (int)(xFrac * (refScale - 1));
			int intOffY = (int)(yFrac * (refScale - 1));

			intOffX = 0;
			intOffY = 0;

			var lightMgr = canvas.playerInstance.LightManager;

			_material.SetTexture("_MainTex", canvas.OutputTexture);
			_material.SetTexture("_PaletteTex", lightMgr.PaletteTexture);
			_material.SetTexture("_DitherTex", Lunar.Utils.DitherUtils.GetTexture(Lunar.Utils.DitherMode.Bayer4x4));
			_material.SetVector("_Size", new Vector4(finalWidth, finalHeight, padX, padY));
			// One source texel in UV, e.g. 1/320 = 0.003125 for a 320-wide texture.
			_material.SetVector("_PixelOffset", new Vector4(1.0f / canvas.OutputTexture.width, 1.0f / canvas.OutputTexture.height, 0.0f, 0.0f));

			float xOffset = 1.0f / finalWidth;
			float yOffset = 1.0f / finalHeight;

			Vector4 scrollOffset = new Vector4(xOffset * intOffX, yOffset * intOffY, 0.0f, 0.0f);
			_material.SetVector("_ScrollOffset", scrollOffset);

			// More Effects
			_material.SetColor("_TransitionColor", lightMgr.BackgroundColor);
			_material.SetFloat("_TransitionValue", canvas.Transition.Value);

			// A white texture while no fade is active.
			_material.SetTexture("_TransitionTex", canvas.Transition.Texture);

			// If we have a special effect delegate, run it last, before the render took place.

			if (_handler != null)
				_handler(_material);
		}

		/// <summary>
		/// Returns the final position of a scaled and repositioned canvas in canvas space.
		/// </summary>
		/// <param name="inputPos"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void ConvertScreenToLocal(Vector2 inputPos, out int x, out int y)
		{
			// Before the first Update the size is zero; returning (0, 0) avoids dividing by it.
			if (finalWidth <= 0 || finalHeight <= 0)
			{
				x = 0;
				y = 0;
				return;
			}

			float xDist = inputPos.x - padX;
			float yDist = inputPos.y - padY;

			// Divide and get the fraction
			xDist /= finalWidth;
			yDist /= finalHeight;

			// Fraction will be multiplied by the canvas' width and height instead
			xDist *= canvas.targetWidth;
			yDist *= canvas.targetHeight;

			// E.g. padX 960, finalWidth 960, targetWidth 320: screen x 1440 gives 160. Truncation
			// toward zero maps points just left of or below the view to 0, and points outside the
			// view are not clamped.
			x = (int)xDist;
			y = (int)yDist;
		}
	}
}
