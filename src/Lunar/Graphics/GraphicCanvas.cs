/*
 * Runs one player's 2D interface as a Unity component: it owns the widget list, a 2D camera, an
 * optional 3D camera, and one render texture that both cameras draw into. It also turns mouse and
 * player input into widget events. Each frame, Update reinitializes on an edit/play switch, sizes
 * the render target to the reference resolution, ticks transitions and routes input. LateUpdate
 * then refreshes the widget list, updates the game camera and renders. Sprite fragments given to
 * Add are grouped into one SpriteBuffer per layer kind, and Render draws each buffer in its own 2D
 * camera pass after an optional 3D pass. Touch handling keeps interaction and drag state across
 * the down, move and up handlers. Save and Load move the widgets to and from XML.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Lunar.Audio.Core;
using Lunar.Core;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.UI;
using Lunar.Utils;
using Lunar.XML;

namespace Lunar.Graphics {
  /// <summary>
  /// Graphic Widgets and Procedural Content for this Render.
  ///
  /// </summary>
	public class GraphicCanvas : PlayerBehaviour {
		/// <summary>
		/// Serialized, but RecreateRenderTarget overwrites this with GameManager.ReferenceWidth on
		/// every Update, so an inspector value only lasts until the first frame.
		/// </summary>
		[SerializeField]
    private int _targetWidth = 960;

		/// <summary>
		/// Overwritten with GameManager.ReferenceHeight every frame, like the width.
		/// </summary>
		[SerializeField]
    private int _targetHeight = 640;

    /// <summary>
    /// Prints the FPS counter.
    /// </summary>
		[SerializeField] public bool showFPS = false;

    /// <summary>
    /// Background Color for this view.
    /// </summary>
    [SerializeField] private Color _backgroundColor;


    /// <summary>
    /// Last mouse position converted to canvas-local pixels by the composer in UpdateInput; it can
    /// fall outside 0..target size, which UpdateInput checks before treating a press as a touch.
    /// </summary>
    private int _inputX;
    private int _inputY;
    /// <summary>
    /// Created on first access of Output; while it stays null, Update returns before input and the
    /// FPS counter run.
    /// </summary>
    private ComposerOutput _output;

    private UICursor _cursor;
    private UIKeyboard _keyboard;
    private UITransition _transition;
    private GameCamera _camera;
    private WidgetSkin _skin;

    /// <summary>
    /// Changed only through SetFocus, so every Focus notification is paired with an Unfocus for the
    /// previous widget.
    /// </summary>
    private UIWidget _focus;        // focused item obtains key events before other widgets.
    /// <summary>
    /// Only affects the current activity's render, through FilterModal in
    /// GetDefaultAttributes(true); plain widgets always render with unfiltered attributes.
    /// </summary>
    private UIWidget _modal;        // modal window blocks input for *regular* widgets.

    /// <summary>
    /// Holds one "Output_&lt;kind&gt;" child per render layer kind, created by RebuildOutputLayer.
    /// </summary>
    private Transform _layerFolder;
    /// <summary>
    /// The "Scene" child; when it is first created, InitScene puts it on the 3D layer and gives it
    /// a directional light.
    /// </summary>
    private Transform _worldFolder;

    /// <summary>
    /// The one texture shared by both cameras; it is replaced whenever the target size differs from
    /// _lastWidth/_lastHeight.
    /// </summary>
    private RenderTexture _renderTexture;

		/// <summary>
		/// Refreshed from the child transforms in LateUpdate and before FindWidget or Load resolves
		/// names.
		/// </summary>
		private UIWidgetCollection _widgets = new UIWidgetCollection();
    /// <summary>
    /// Filled by RebuildOutputLayer; Add creates an entry here whenever a new layer kind first
    /// appears in _buffers.
    /// </summary>
    private Dictionary<CanvasRenderLayerKind, UIOutput> _outputs = new Dictionary<CanvasRenderLayerKind, UIOutput>();
		/// <summary>
		/// One buffer per layer kind; Render draws them in the order this dictionary enumerates
		/// them, one camera pass each.
		/// </summary>
		private Dictionary<CanvasRenderLayerKind, SpriteBuffer> _buffers = new Dictionary<CanvasRenderLayerKind, SpriteBuffer>();

    /// <summary>
    /// Play state seen by the last Initialize; when Application.isPlaying differs, Update calls
    /// Initialize again.
    /// </summary>
    private bool _playing;
    /// <summary>
    /// Starts at 0, so the first RecreateRenderTarget always builds the texture and places the 2D
    /// camera.
    /// </summary>
    private int _lastWidth;
    private int _lastHeight;

    // Cameras.
    private Camera _camera2D;
    private Camera _camera3D;
    /// <summary>
    /// Index of the layer pass within the current Render; pass 0 clears the texture and later
    /// passes draw over it.
    /// </summary>
    private int _renderPass;

    #region Dragging, Touch.
    //widget that first received an interaction event.
    private UIWidget _interactTarget;

    // recorded touch points.
    private int _interactX;
    /// <summary>
    /// Touch-down position; OnTouchMove only tries a drag once the pointer has left this exact
    /// point.
    /// </summary>
    private int _interactY;

    // When _dragger is not null, we're dragging.
    private UIWidget _dragger;
    /// <summary>
    /// Both callbacks come from the widget's TryDrag; the update callback is called on every move
    /// while dragging.
    /// </summary>
    private WidgetDragCallback _dragUpdateCallback;
    private Action _dragFinishCallback;

    // last touch point (for dragging)
	  private int _dragX;
	  /// <summary>
	  /// Pointer position when the drag began; it stays fixed and is passed as the start point on
	  /// every drag update.
	  /// </summary>
	  private int _dragY;
    #endregion


    /// <summary>
    /// Spark sprite created on the first ShowParticles call and reused afterwards.
    /// </summary>
    UISprite _particles;
    /// <summary>
    /// Created on the first ShowDialog call and reused for every later dialog.
    /// </summary>
    UIDialog _dialog;
    #region Frame rate counter.

    /// <summary>
    /// Created on the first FPS refresh; once it exists, Render draws it every frame.
    /// </summary>
    private UIText _frameRateLabel;
    /// <summary>
    /// Seconds between FPS label refreshes.
    /// </summary>
    private const float frameUpdateInterval = 1f;
    private float _frameAccum;
    private int _frames;
    /// <summary>
    /// Starts at 0, so the first counted frame refreshes at once. With a frame time dt, the label
    /// shows 1/dt, for example 0.02 s gives 50 fps.
    /// </summary>
    private float _timeleft;
    #endregion
    
    #region Hues (for Bank).
    /// <summary>
    /// Static and built once on first use, so it is shared by every canvas.
    /// </summary>
    private static Dictionary<string, Hue> _hueMap;
    #endregion

    /// <summary>
    /// Copied into the cameras only by ApplyCameraSettings, which runs when the texture is rebuilt
    /// or the 3D camera is created.
    /// </summary>
    public Color BackgroundColor {
      get {
        return _backgroundColor;
      }
    }

    /// <summary>
    /// Any value set here is replaced by the reference width on the next Update.
    /// </summary>
    public int targetWidth {
      get { return _targetWidth; }
      set {
        if (_targetWidth == value) {
          return;
        }
        _targetWidth = value;
      }
    }

    /// <summary>
    /// Any value set here is replaced by the reference height on the next Update.
    /// </summary>
    public int targetHeight {
      get { return _targetHeight; }
      set {
        if (_targetHeight == value) {
          return;
        }

        _targetHeight = value;
      }
    }

    /// <summary>
    /// Canvas-local input position from the last UpdateInput call.
    /// </summary>
    public int inputX {
      get { return _inputX; }
    }

    public int inputY {
      get { return _inputY; }
    }

    /// <summary>
    /// Asks GameManager's Composer for an output on first use; if no composer exists yet, it
    /// returns null and tries again on the next access.
    /// </summary>
    public ComposerOutput Output {
      get {
        if (_output == null) {
          var composer = GameManager.Instance.Composer;

          if (composer != null) {
            _output = composer.CreateOutput(this);
          }
        }

        return _output;
      }
    }

    /// <summary>
    /// Reads and writes the system copy buffer through Unity's GUIUtility.
    /// </summary>
    public static string Clipboard {
      get {
        return GUIUtility.systemCopyBuffer;
      }
      set {
        GUIUtility.systemCopyBuffer = value;
      }
    }

    /// <summary>
    /// The system cursor.
    /// </summary>
    public UICursor Cursor {
      // Reuses the UICursor on an existing "Cursor" child, or else creates one at Layer 50. Once
      // it exists, Render draws it every frame, and UpdateInput reaches it through Cursor.isBusy
      // whenever a widget has focus.
      get {
        if (_cursor == null) {
          var c = transform.FindChild("Cursor");
          if (c == null) {
            var obj = new GameObject("Cursor");
            obj.transform.SetParent(this.transform);
            obj.transform.localPosition = Vector3.zero;
            _cursor = obj.AddComponent<UICursor>();
            _cursor.Layer = 50;
          } else {
            _cursor = c.GetComponent<UICursor>();
          }
        }

        return _cursor;
      }
    }

    /// <summary>
    /// A virtual keyboard.
    /// </summary>
    public UIKeyboard Keyboard {
      // Creates a hidden keyboard under this canvas on first access; it does not look for an
      // existing "Keyboard" child.
      get {
        if (_keyboard == null) {
          var keyboardFolder = new GameObject("Keyboard");
          keyboardFolder.transform.SetParent(this.transform);
          keyboardFolder.transform.localPosition = Vector3.zero;
          _keyboard = keyboardFolder.AddComponent<UIKeyboard>();
          _keyboard.Hidden = true;
        }

        return _keyboard;
      }
    }

    /// <summary>
    /// Screen transition widget.
    /// </summary>
    public UITransition Transition {
      // Created on first access; Update only ticks the transition after that.
      get {
        if (_transition == null) {
          _transition = new UITransition(this);
        }

        return _transition;
      }
    }

    /// <summary>
    /// Screen 3D Camera.
    /// </summary>
    public GameCamera Camera {
      // LateUpdate calls Camera.Update every frame, so this is created on the first LateUpdate;
      // Render3D reads its X and Y.
      get {
        if (_camera == null) {
          _camera = new Lunar.Core.GameCamera(this);
        }

        return _camera;
      }
    }

    /// <summary>
    /// Default WidgetSkin created on first access.
    /// </summary>
    public Lunar.UI.WidgetSkin skin {
      get {
        if (_skin == null) {
          _skin = new WidgetSkin();
        }

        return _skin;
      }
    }

    public UIWidget Focus {
      get {
        return _focus;
      }
      set {
        SetFocus(value);
      }
    }

    public UIWidget Modal {
      get {
        return _modal;
      }
      set {
        SetModal(value);
      }
    }

    /// <summary>
    /// Returns null when playerState is null; otherwise returns the clock of playerInstance.
    /// </summary>
    public Clock clock {
      get {
        if (playerState == null) {
          return null;
        }

        return playerInstance.clock;
      }
    }

    /// <summary>
    /// The widget list as of the last UpdateList call.
    /// </summary>
    public IEnumerable<UIWidget> Widgets {
      get {
        return _widgets.Widgets;
      }
    }

    public Transform WorldFolder {
      get { return _worldFolder; }
    }

    public RenderTexture OutputTexture {
      get { return _renderTexture; }
    }

    /// <summary>
    /// Asks the current activity for its mode; without a player or an activity it falls back to
    /// Render2D.
    /// </summary>
    public CanvasRenderMode renderMode {
      get {
        if (playerInstance != null && playerInstance.CurrentActivity != null) {
          return playerInstance.CurrentActivity.GetRenderMode();
        }

        return CanvasRenderMode.Render2D;
      }
    }

    /// <summary>
    /// True only in Render3D mode; it decides whether the 3D camera exists and whether Render draws
    /// a 3D pass.
    /// </summary>
    private bool allow3D {
      get {
        return renderMode == CanvasRenderMode.Render3D;
      }
    }
    
    /// <summary>
    /// Initialize also runs again from Update whenever the play state changes.
    /// </summary>
    void Start () {
			Initialize();
    }

    /// <summary>
    /// Uses DestroyImmediate, so the child is removed at once even in edit mode.
    /// </summary>
    private void DestroyCamera(string name) {
      var obj = transform.FindChild(name);
      if (obj != null) {
        DestroyImmediate(obj.gameObject);
      }
    }

    /// <summary>
    /// Fills the widget list only when it is empty. Play mode puts the canvas on the player's 2D
    /// layer. Edit mode removes both camera children and uses layer 0, and RecreateRenderTarget
    /// builds the 2D camera again on the next Update.
    /// </summary>
    private void Initialize() {
      if (_widgets.WidgetCount == 0) {
        _widgets.UpdateList(this.transform);
      }

      int playerId = playerInstance != null ? playerInstance.ID : 0;

      _playing = Application.isPlaying;

      if (_playing) {
        gameObject.layer = LayerSystem.GetLayerForPlayer(playerId, LayerSystem.CameraLayerKind.Camera2D);
      } else {
        DestroyCamera("Camera2D");
        DestroyCamera("Camera3D");
        gameObject.layer = 0;
      }

      if (playerInstance != null) {
        _backgroundColor = new Color32(0, 49, 0, 1);
        // The alpha from the Color32 is replaced by 0, so the areas the cameras clear stay
        // transparent.
        _backgroundColor.a = 0.0f;
      }

      this._layerFolder = FindFolder("Layers");
      // InitScene only runs when the "Scene" folder is created here, not when it already exists.
      this._worldFolder = FindFolder("Scene", InitScene);

      // preload cursor.
      var cursorObj = SpriteBank.Instance.FindSprite("cursor");
      if (cursorObj != null) {
        cursorObj.Cache();
      }
    }

    /// <summary>
    /// Puts the new scene on this player's 3D layer so only the 3D camera's culling mask picks it
    /// up.
    /// </summary>
    private void InitScene(GameObject scene) {
      scene.layer = GetLayerForPlayer(LayerSystem.CameraLayerKind.Camera3D);

      var lightObj = new GameObject("Light");
      lightObj.layer = scene.layer;
      lightObj.transform.SetParent(scene.transform);
      lightObj.transform.localPosition = Vector3.zero;
      // The directional light points 30 degrees down and is turned -45 degrees about the vertical
      // axis.
      lightObj.transform.localRotation = Quaternion.Euler(new Vector3(30.0f, -45.0f, 0.0f));

      var light = lightObj.AddComponent<Light>();
      light.type = LightType.Directional;
      light.shadows = LightShadows.Soft;
    }

    /// <summary>
    /// Falls back to player ID 0 when there is no player instance.
    /// </summary>
    public int GetLayerForPlayer(LayerSystem.CameraLayerKind camKind) {
      return LayerSystem.GetLayerForPlayer(playerInstance != null ? playerInstance.ID : 0, camKind);
    }

    /// <summary>
    /// Get or create new empty folder.
    /// </summary>
    private Transform FindFolder(string name, Action<GameObject> onCreate = null) {
      // Reuses an existing child of that name; onCreate runs only for a newly created folder.
      Transform result = this.transform.FindChild(name);
      if (result == null) {
        var obj = new GameObject(name);
        result = obj.transform;
        result.SetParent(this.transform);
        result.localPosition = Vector3.zero;
        result.localScale = Vector3.one;

        if (onCreate != null) {
          onCreate(result.gameObject);
        }
      }
      return result;
    }

    void Update() {
      if (Application.isPlaying != _playing) {
        Initialize();
      }

      // In edit mode, widgets are cached and the atlas is rebuilt here every frame; in play mode
      // Render does the atlas rebuild.
      if (!_playing) {
        _widgets.Cache();
        SpriteBank.Instance.TryRebuildAtlas();
      }

      // Update the RenderTargets, match them with our reference resolution Width/Height.
      RecreateRenderTarget();

      // update transition faders.
      if (_transition != null) {
        _transition.Update();
      }

      // input.
      if (Output == null) {
        // Without a composer output, the mouse cannot be mapped to canvas space, so input and the
        // FPS counter are skipped.
        return;
      }

      UpdateInput();

      if (Application.isPlaying) {
        // update the FPS counter.
        UpdateFrameCounter();
      }
    }

    /// <summary>
    /// The widget list is refreshed first, so widgets added during Update render this frame.
    /// Camera.Update runs before Render so Render3D uses this frame's camera position.
    /// </summary>
    void LateUpdate() {
      _widgets.UpdateList(base.transform);
      Camera.Update();
			Render(); //render our skin and interface elements at the end of the frame loop
    }

    /// <summary>
    /// Every caller gets a fresh attribute set at full alpha and scale. Only when checkModal is set
    /// and a modal widget exists is FilterModal applied.
    /// </summary>
    RenderAttributes GetDefaultAttributes(bool checkModal) {
      var attribs = new RenderAttributes() {
        renderMode = renderMode,
				alpha = 1f,
				scale = 1f
      };

      if (checkModal && Modal != null) {
        attribs.FilterModal();
      }

      return attribs;
    }

    /// <summary>
    /// Draw order: widgets, the current activity, cursor, FPS label, atlas rebuild, optional 3D
    /// pass, then one 2D pass per layer buffer. An InvalidOperationException while walking the
    /// widgets returns false and skips every later step for that frame.
    /// </summary>
    private bool Render() {
      try {
        foreach (var w in _widgets.Widgets) {
          var attribs = GetDefaultAttributes(false);
          w.Render(ref attribs);
        }

        if (playerInstance != null && playerInstance.CurrentActivity != null) {
          var attribs = GetDefaultAttributes(true);
          playerInstance.CurrentActivity.Render(ref attribs);
        }
      } catch (InvalidOperationException) {
        // Skip this round, the original thread is still modifying the width collection.
        // Should be complete by the next render cycle.
        return false;
      }


      // Only drawn once the Cursor property has created it.
      if (_cursor != null) {
        var attribs = GetDefaultAttributes(false);
        _cursor.Render(ref attribs);
      }

      if (_frameRateLabel != null) {
        var attribs = GetDefaultAttributes(false);
        _frameRateLabel.Render(ref attribs);
      }

      // software-build the atlas (immediate mode, yikes!) if necessary.
      if (_playing) {
        SpriteBank.Instance.TryRebuildAtlas();
      }

      // The 3D pass clears the texture to the background color; the first layer pass then clears
      // only depth, so the 3D image stays under the 2D layers.
      if (allow3D) {
        Render3D();
      }

      // Reset so the first layer drawn this frame gets the clearing pass.
      _renderPass = 0;
      foreach (var kv in _buffers) {
        var kind = kv.Key;
        var buffer = kv.Value;
        RenderLayer(kind, buffer); 
      }

      return true;
    }

    /// <summary>
    /// Reuses or creates the "Output_&lt;kind&gt;" child under the Layers folder, so Initialize
    /// must have set _layerFolder first. It then puts the child on the 2D layer, adds a UIOutput if
    /// none exists, rebuilds it from the buffer and registers it for that kind.
    /// </summary>
    public void RebuildOutputLayer(SpriteBuffer spriteBuffer, CanvasRenderLayerKind kind) {
      var outputLayerName = "Output_" + kind.ToString();
      var folder = _layerFolder.transform;
      var outputLayer = folder.FindChild(outputLayerName);
      UIOutput output = null;

      if (outputLayer == null) {
        // create new output layer.
        var tmpObj = new GameObject(outputLayerName);
        outputLayer = tmpObj.transform;
        outputLayer.SetParent(folder);
      }

      outputLayer.gameObject.layer = GetLayerForPlayer(LayerSystem.CameraLayerKind.Camera2D);
      output = outputLayer.GetComponent<UIOutput>();
      if (output == null) {
        output = outputLayer.gameObject.AddComponent<UIOutput>();
      }

      output.owner = this;
      output.kind = kind;
      output.Rebuild(spriteBuffer);

      _outputs[kind] = output;
    }

		/// <summary>
		/// Refreshes the widget list first, so widgets added since the last LateUpdate can be
		/// found.
		/// </summary>
		public T FindWidget<T>(string name, bool deepSearch = true) where T : UIWidget {
      _widgets.UpdateList(base.transform);
			return _widgets.FindWidget<T> (name, deepSearch);
    }

    public Camera camera3D {
      get { return _camera3D; }
    }

    /// <summary>
    /// Runs every Update. Cameras are created or destroyed to match the render mode, and the
    /// texture and 2D camera framing are redone only when the target size changes.
    /// </summary>
    private void RecreateRenderTarget() {
      // Ensures that Canvas Width/Height are the same as our target width/height.
      _targetWidth = GameManager.ReferenceWidth;
      _targetHeight = GameManager.ReferenceHeight;

      // Viewport.
      if (_camera2D == null) {
        _camera2D = CreateCamera2D();
      }

      if (_camera3D == null && allow3D) {
        _camera3D = CreateCamera3D();
        // A 3D camera created while the size is unchanged still gets the current texture and
        // background here, because the code below may return early.
        ApplyCameraSettings(_camera3D);
      }
      else if (_camera3D != null && !allow3D) {
        DestroyCamera("Camera3D");
        _camera3D = null;
      }

      if (_lastWidth == this.targetWidth && _lastHeight == this.targetHeight) {
        // Our render-textures are still up-to-date.
        return;
      }

      // Fix the screen camera settings: (Assert that our settings are correct)
      _camera2D.orthographicSize = targetHeight / 2;
      _camera2D.transform.position = new Vector3(targetWidth / 2, targetHeight / 2, -50.0f);
      _camera2D.rect = new Rect(0, 0, 1.0f, 1.0f);
      // Disabled so it draws only when RenderLayer calls Render on it.
      _camera2D.enabled = false;

      // Recreate the RenderTargets.
      CreateRenderTexture(ref _renderTexture, "Output");
      _lastWidth = targetWidth;
      _lastHeight = targetHeight;

      ApplyCameraSettings(_camera2D);
      ApplyCameraSettings(_camera3D);
    }

    private void ApplyCameraSettings(Camera camera) {
      if (camera == null) {
        return;
      }

      camera.backgroundColor = BackgroundColor;
      camera.targetTexture = _renderTexture;
    }

    /// <summary>
    /// Any previous texture is released first. The new one has a 24-bit depth buffer, half-float
    /// ARGB and point filtering.
    /// </summary>
    private void CreateRenderTexture(ref RenderTexture rt, string name) {
      if (rt != null) {
        rt.Release();
        rt = null;
      }

      // Uses targetWidth and targetHeight, so these must already hold the reference size.
      rt = new RenderTexture(targetWidth, targetHeight, 24, RenderTextureFormat.ARGBHalf);
      rt.name = name;
      rt.filterMode = FilterMode.Point;
    }

    /// <summary>
    /// Reuses an existing "Camera2D" child and its Camera, or creates them, then sets the
    /// orthographic settings. Its position here is temporary until RecreateRenderTarget frames it
    /// for the target size.
    /// </summary>
    private Camera CreateCamera2D() {
      var cameraObject = transform.FindChild("Camera2D");
      var obj = cameraObject != null ? cameraObject.gameObject : null;
      if (obj == null) {
        obj = new GameObject("Camera2D");
      }

      Camera camera = obj.GetComponent<Camera>();
      if (camera == null) {
        camera = obj.AddComponent<Camera>();
      }
      camera.transform.parent = this.transform;
      camera.clearFlags = CameraClearFlags.Color;
      camera.orthographic = true;
      camera.nearClipPlane = 1.0f;
      camera.farClipPlane = 1000.0f;
      camera.useOcclusionCulling = false;
      camera.transparencySortMode = TransparencySortMode.Orthographic;

      camera.transform.position = new Vector3(21.0f, 8.0f, 0.0f);
      camera.depth = 1;

      return camera;
    }

    /// <summary>
    /// Reuses or creates the "Camera3D" child with a perspective camera; it is disabled and only
    /// draws when Render3D calls Render.
    /// </summary>
    private Camera CreateCamera3D() {
      var cameraObject = transform.FindChild("Camera3D");
      var obj = cameraObject != null ? cameraObject.gameObject : null;
      if (obj == null) {
        obj = new GameObject("Camera3D");
      }

      Camera camera = obj.GetComponent<Camera>();
      if (camera == null) {
        camera = obj.AddComponent<Camera>();
      }
      camera.transform.parent = this.transform;
      camera.clearFlags = CameraClearFlags.Color;
      camera.orthographic = false;
      camera.nearClipPlane = 1.0f;
      camera.farClipPlane = 1000.0f;
      camera.useOcclusionCulling = false;
      camera.transparencySortMode = TransparencySortMode.Default;

      camera.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
      camera.depth = 0;
      camera.enabled = false;

      return camera;
    }

    /// <summary>
    /// Flushes the buffer into its registered UIOutput and draws with the 2D camera limited to this
    /// player's 2D layer. It then clears the buffer, so each frame's fragments are drawn only once.
    /// </summary>
    private void RenderLayer(CanvasRenderLayerKind kind, SpriteBuffer buffer) {
      buffer.Flush();

      if (_outputs.ContainsKey(kind)) {
        _outputs[kind].Rebuild(buffer);
      }

      // Pass 0 clears color, or only depth when a 3D image was drawn first; later passes clear
      // nothing so they stack over earlier layers.
      _camera2D.clearFlags = _renderPass == 0 ? (allow3D ? CameraClearFlags.Depth : CameraClearFlags.Color) : CameraClearFlags.Nothing;
      _camera2D.cullingMask = 1 << GetLayerForPlayer(LayerSystem.CameraLayerKind.Camera2D);
      _camera2D.Render();
      buffer.Clear();
      _renderPass += 1;
    }

    /// <summary>
    /// Places the 3D camera 70 units up, looking straight down, with game camera X and Y scaled by
    /// 10. For example, X=2 and Y=3 gives position (20, 70, 30).
    /// </summary>
    private void Render3D() {
      var t = _camera3D.transform;
      t.localPosition = new Vector3(Camera.X * 10.0f, 70.0f, Camera.Y * 10.0f);
      t.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));
      _camera3D.clearFlags = CameraClearFlags.Color;
      _camera3D.cullingMask = 1 << GetLayerForPlayer(LayerSystem.CameraLayerKind.Camera3D);
      _camera3D.Render();
    }

    /// <summary>
    /// Only an interactable widget that handles the button counts as handled; particles then appear
    /// at the focused widget, not at the target.
    /// </summary>
    private bool SendInput(UIWidget target, InputButtonKind button) {
      if (target == null) {
        return false;
      }

      if (target.isInteractable() && target.OnInput(button)) {
        ShowParticles(_focus);
        return true;
      }

      return false;
    }

    private void UpdateInput() {
      if (!Application.isPlaying) {
        return;
      }
      // Pressing U in play mode writes the Save output to canvas.xml in the working directory.
      if (UnityEngine.Input.GetKeyDown(KeyCode.U)) {
        var xmlDoc = Save();
        System.IO.File.WriteAllText("canvas.xml", xmlDoc);
        Debug.Log("Saved canvas...");
      }
      GameManager.Instance.Composer.ConvertScreenToLocal(UnityEngine.Input.mousePosition, this, out _inputX, out _inputY);

      int touchX = inputX;
      int touchY = inputY;

      // The bounds check only gates the press. A release or a move is reported even when the
      // pointer is outside the canvas.
      var isTouched = touchX >= 0 && touchY >= 0 && touchX < targetWidth && touchY < targetHeight;
      if (isTouched && UnityEngine.Input.GetMouseButtonDown(0)) {
        OnTouchDown(touchX, touchY);
      } else if (UnityEngine.Input.GetMouseButtonUp(0)) {
        OnTouchUp(touchX, touchY);
      } else {
        OnTouchMove(touchX, touchY);
      }

  #region focus widget processing.
      // Un-focus hidden widgets.
      if (_focus != null && !_focus.Visible) {
        SetFocus(null);
      }

      #region Player Input events:
			//confirm is pressed - see if there is a UI element focused and send the UIEvent to it.
      PlayerInputScheme input = null;
      if (playerInstance != null) {
        input = playerInstance.Input;
      }
      // Focused input runs only when the focused widget is visible, the cursor is not busy and the
      // widget has no tweens running. At most one action is taken per frame: the first handled
      // button returns, and any navigation press returns whether or not it moved focus.
      if (_focus != null && _focus.Visible && !Cursor.isBusy && !_focus.HasTweens()) {
        if (input.primaryAction.WasPressed) {
          if (SendInput(_focus, InputButtonKind.PrimaryAction)) {
            return;
          }
        }

        if (input.secondaryAction.WasPressed) {
          if (SendInput(_focus, InputButtonKind.SecondaryAction)) {
            return;
          }
        }

        if (input.tertiaryAction.WasPressed) {
          if (SendInput(_focus, InputButtonKind.TertiaryAction)) {
            return;
          }
        }

        if (input.cancel.WasPressed) {
          if (SendInput(_focus, InputButtonKind.Cancel)) {
            return;
          }
        }

        if (input.moveDown.WasPressed) {
          _focus.NavigateDown();
          return;
        }

        if (input.moveUp.WasPressed) {
          _focus.NavigateUp();
          return;
        }

        if (input.moveLeft.WasPressed) {
          _focus.NavigateLeft();
          return;
        }

        if (input.moveRight.WasPressed) {
          _focus.NavigateRight();
          return;
        }
      }

      #endregion
      #endregion
    }

    /// <summary>
    /// Receive a Touch DOWN event (sent via mouse or MD).
    /// </summary>
    public bool OnTouchDown(int touchX, int touchY) {
      // Check if this is a valid touch.
      var widget = GetWidgetAt(touchX, touchY);
      if (widget != null) {
        if (widget.HasTweens() || widget.Disabled) {
          return false;
        }

        _interactX = touchX;
        _interactY = touchY;
        _interactTarget = widget;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Receive a Touch UP event (sent via mouse or MD).
    /// </summary>
    public bool OnTouchUp(int touchX, int touchY) {
      // Check if this is a valid touch-up
      if (_dragger != null) {
        EndDrag();
      }
      if (_interactTarget == null) {
        return false;
      }

      // request event from the current interacting widget.
      if (_interactTarget.OnInteract(touchX, touchY)) {
        ShowParticles(touchX, touchY);
      }

      // end dragging.
      _interactTarget = null;
      return true;
    }

    /// <summary>
    /// Receive a Touch move event (sent via mouse or MD).
    /// </summary>
    public bool OnTouchMove(int touchX, int touchY) {
      // Update Drag.
      if (_dragger != null) {
        // we're in the midst of dragging.
        _dragUpdateCallback(_dragX, _dragY, touchX, touchY);
        return true;
      } else if (_interactTarget != null) {
        // still interacting with the widget.

        // attempt  drag begin.
        var canDrag = (_interactX != touchX) || (_interactY != touchY);
        if (canDrag && _interactTarget.TryDrag(touchX, touchY, out _dragUpdateCallback, out _dragFinishCallback)) {
          // we can drag! (messy, need refactor)
          BeginDrag(_interactTarget, touchX, touchY);
          _interactTarget = null;  // cancel simple-click event from being sent in TouchUp().
        }
      }

      return false;
    }

    /// <summary>
    /// Get widget at specified coordinates (touch system)
    /// </summary>
    public UIWidget GetWidgetAt(int touchX, int touchY) {
      // Hit-testing is left to the widget collection.
      return _widgets.FindWidget(touchX, touchY);
    }

    /// <summary>
    /// Is there a widget being dragged at the moment?
    /// </summary>
    public bool Dragging {
      get { return _dragger != null; }
    }

    /// <summary>
    /// Starts a drag-and-drop event with the specified widget at a given touch coordinate.
    /// </summary>
    public void BeginDrag(UIWidget widget, int touchX, int touchY) {
      if (widget == null) {
        return;
      }

      widget.PrepareDrag();
  	  _dragger = widget;
 	    _dragX = touchX;
	    _dragY = touchY;

      Debug.Log("Begin drag: " + widget.name);
    }

    /// <summary>
    /// Ends a drag-n-drop event.
    /// </summary>
    public void EndDrag() {
      if (_dragger == null) {
        return;
      }

      Debug.Log("Enddrag: " + _dragger.name);

      if (_dragFinishCallback != null) {
        _dragFinishCallback();
      }

      _dragger = null;
    }

    /// <summary>
    /// Set a widget to be focused.
    /// </summary>
    public void SetFocus(UIWidget widget) {
      if (_focus == widget) {
        return;  // no change.
      }

      // focus
      if (widget != null) {
        if (widget.Disabled || !widget.Visible) {
          return;  // can't change focus to this widget.
        }
      }

      if (_focus != null) {
        _focus.EventNotify(WidgetEvent.Unfocus);
      }
      _focus = widget;
      if (_focus != null) {
        _focus.EventNotify(WidgetEvent.Focus);
      }
    }

    /// <summary>
    /// Moves the spark 8 pixels right and 16 down from the widget's focus position before showing
    /// it.
    /// </summary>
    protected void ShowParticles(UIWidget focus) {
      if (focus == null) {
        return;
      }

      int focusX, focusY;
      focus.GetFocusPosition(out focusX, out focusY);
      focusX += 8;
      focusY += 16;
      ShowParticles(focusX, focusY);
    }

    /// <summary>
    /// Flips Y to count from the bottom, then divides by 16 with integer division. With a height of
    /// 640, a touch at (100, 40) becomes (100, 600), giving sprite position (6, 37).
    /// </summary>
    protected void ShowParticles(int touchX, int touchY) {
      if (_particles == null) {
        var obj = new GameObject("particles");
        obj.transform.SetParent(this.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        _particles = obj.AddComponent<UISprite>();
        _particles.tilesX = 1;
        _particles.tilesY = 1;

        _particles.SpriteName = "sparks";
      }


      UISpriteLayer layer;
      // The first call adds one "base" layer with a 0.4 s full animation; later calls reuse it.
      if (_particles.LayerCount <= 0) {
        layer = _particles.AddLayer();
        layer.Name = "base";
        layer.SequenceMode = UISpriteLayerSequenceMode.Full;
        layer.AnimationDuration = 0.4f;
      } else {
        layer = _particles.GetLayer(0);
      }

      touchY = targetHeight - touchY;  // flip Y-axis

      _particles.Hidden = false;
      _particles.PositionX = touchX / 16;
      _particles.PositionY = touchY / 16;
      _particles.Alpha = 1.0f;
      // Each call shows the sprite at full alpha, then fades it out over the layer's animation
      // time.
      _particles.FadeOut(layer.AnimationDuration, 0.0f);
    }

    /// <summary>
    /// Set a widget as being modal (blocks input for other widgets)
    /// </summary>
    public void SetModal(UIWidget widget) {
      if (_modal == widget) {
        return;  // no change.
      }

      // modal.
      if (widget != null) {
        if (widget.Disabled) {
          return;  // can't change modal status to this widget.
        }
      }

      _modal = widget;
    }

    #region Dialog handling.
    /// <summary>
    /// Show a dialog window.
    /// </summary>
    public void ShowDialog(string text, List<ModalEntry> entries) {
      if (_dialog == null) {
        var obj = new GameObject("dialog");
        obj.transform.SetParent(this.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        _dialog = obj.AddComponent<UIDialog>();
        _dialog.HorizontalAlign = WidgetHorizontalAlign.Center;
        _dialog.VerticalAlign = WidgetVerticalAlign.Center;
      }

      _dialog.Show(text, entries);
    }

    /// <summary>
    /// Hide dialog window.
    /// </summary>
    public void HideDialog() {
      if (_dialog != null) {
        _dialog.Hide();
      }
    }
    
    #endregion

    #region Frame rate counter methods.
    /// <summary>
    /// Updates the frame rate counter.
    /// </summary>
    private void UpdateFrameCounter() {
      if (playerInstance.ID > 0 || !showFPS) {
        return;
      }

      _timeleft -= Time.unscaledDeltaTime;
			_frameAccum += Time.unscaledDeltaTime;
      ++_frames;
        
      // Interval ended - update GUI text and start new interval
      if(_timeleft <= 0.0) {
        if (_frameRateLabel == null) {
          var frameRateTransform = transform.FindChild("fps");
          if (frameRateTransform == null) {
            var obj = new GameObject("fps");
            obj.transform.SetParent(this.transform);
            obj.transform.localPosition = Vector3.zero;

            _frameRateLabel = obj.AddComponent<UIText>();
          } else {
            _frameRateLabel = frameRateTransform.GetComponent<UIText>();
          }

          _frameRateLabel.Prepare();
          _frameRateLabel.PositionX = 1;
          _frameRateLabel.PositionY = 1;
          _frameRateLabel.VerticalAlign = WidgetVerticalAlign.Bottom;
          _frameRateLabel.Outline = true;
        }

        // Frames counted over the seconds of the interval.
        float fps = _frames / _frameAccum;
        _frameRateLabel.Content = string.Format("{0} fps", Mathf.RoundToInt(fps).ToString());
         
        // Counters restart for the next one-second interval.
        _timeleft = frameUpdateInterval;
        _frameAccum = 0.0f;
        _frames = 0;
      }
    }

    #endregion


    /// <summary>
    /// Keys are the lowercased enum names and the lookup matches case exactly, so a name with
    /// capitals finds no key. Any name that is not found returns Hue.Gray.
    /// </summary>
    public static Hue StringToHue(string s) {
      if (_hueMap == null) {
        var values = System.Enum.GetValues(typeof (Hue));
        _hueMap = new Dictionary<string, Hue>();
        foreach (Hue v in values) {
          _hueMap.Add(v.ToString().ToLower(), v);
        }
      }

      if (_hueMap.ContainsKey(s)) {
        return _hueMap[s];
      }

      return Hue.Gray;
    }

		/// <summary>
		/// With pitch variation, the volume goes to the random-pitch call; without it, PlaySFX is
		/// called with 1 as its second argument.
		/// </summary>
		public void PlaySFX(string sfx_name, bool pitchVariation = true, float volume = 1.0f) {
			if (pitchVariation) {
        AudioManager.Instance.PlaySFXWithRandomPitch(sfx_name, volume);
      } else {
			  AudioManager.Instance.PlaySFX(sfx_name, 1, volume);
			}
		}


		/// <summary>
		/// Reads back what Save writes: creates each widget with its properties and children, then
		/// sets the navigation targets.
		/// </summary>
		public bool Load(string canvasData) {
			var links = new List<Action>();
			WidgetLoader.CreateChildren(XMLReader.ReadFromString(canvasData), transform, links);
			_widgets.UpdateList(transform);
			links.ForEach(link => link());
			return true;
    }

		/// <summary>
		/// Serializes all ui controls and graphic nodes for storing in a content file
		/// </summary>
		public string Save() {
			var root = new XMLNode("Canvas", string.Empty);

      foreach (var w in Widgets) {
        var widgetXml = w.Save();
        root.AddNode(widgetXml);
      }

      return XMLWriter.WriteToString(root);
		}

    /// <summary>
    /// The first fragment of a layer kind creates its buffer and output layer, which also fixes
    /// that layer's place in the render pass order. Each fragment is then merged into the buffer,
    /// which is drawn and cleared in the next Render.
    /// </summary>
    public void Add(SpriteFragment piece) {
      CanvasRenderLayerKind layerKind = piece.outputLayer;
      SpriteBuffer buffer;

      if (_buffers.ContainsKey(layerKind)) {
        buffer = _buffers[layerKind];
      } else {
        buffer = new SpriteBuffer(this);
        _buffers[layerKind] = buffer;
      }

      if (!_outputs.ContainsKey(layerKind)) {
        RebuildOutputLayer(buffer, layerKind);
      }

      buffer.Merge(piece);
    }
	}
}
