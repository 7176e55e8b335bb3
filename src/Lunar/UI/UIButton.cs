/*
 * Draws a one-row, 16-pixel-high button from 16-pixel slices with a centered TextRenderer label,
 * and fires the Interact event after a short brightness flash. A button with a ButtonKind becomes
 * a hotkey in play mode. UpdateHotkey prefixes its content with the key glyph, Update watches that
 * input button each frame, and a hotkey button inside a parent draws only its label. Properties
 * feed the label, and Render copies them all to it again before drawing.
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.Input;
using Lunar.XML;

namespace Lunar.UI
{
  /// <summary>
  /// Provides a button control.
  /// </summary>
  public class UIButton: UIWidget
  {
    public bool AutoWidth {
      get {
        return _autoWidth;
      }
      set {
        if (_autoWidth == value) {
          return;
        }
        _autoWidth = value;
        RequestChange();
      }
    }
    
    public string Content {
      get {
        return _content;
      }
      set {
      // A null value is never treated as equal, so assigning null always goes through.
      if (_content != null && value != null && _content == value) {
        return;
      }
        // UpdateHotkey may prefix _content with the key glyph, so Content can read back longer
        // than the value set; Render hands that prefixed text to the label.
        _content = value;
        _label.Content = value;
        UpdateHotkey();
        RequestChange();
      }
    }

    public string FontName {
      get {
        return _fontName;
      }
      set {
      if (_fontName != null && value != null && _fontName == value) {
        return;
      }
        // Font, icon offset and outline go straight to the label without requesting a change; the
        // vertical offset is only stored and reaches the label in Render.
        _fontName = value;
        _label.Font = value;
      }
    }

    public int VerticalOffset {
      get {
        return _verticalOffset;
      }
      set {
        if (_verticalOffset == value) {
          return;
        }
        _verticalOffset = value;
      }
    }

    public int IconOffset {
      get {
        return _iconOffset;
      }
      set {
        if (_iconOffset == value) {
          return;
        }
        _iconOffset = value;
        _label.IconOffset = value;
      }
    }

    public bool Outline {
      get {
        return _outline;
      }
      set {
        if (_outline == value) {
          return;
        }
        _outline = value;
        _label.Outline = value;
      }
    }

    public InputButtonKind ButtonKind {
      get {
        return _buttonKind;
      }
      set {
        if (_buttonKind == value) {
          return;
        }
        _buttonKind = value;
        // A prepared button (a loaded one gets its content first) becomes a hotkey button now.
        if (canvas != null) {
          UpdateHotkey();
        }
      }
    }

    [SerializeField]
    private bool _autoWidth;
    [SerializeField]    
    protected string _content;
    [SerializeField]
    private int _verticalOffset;
    [SerializeField]
    private int _iconOffset;
    [SerializeField]
    private bool _outline;
    [SerializeField]
    private InputButtonKind _buttonKind;
    [SerializeField]
    private string _fontName = "normal";

    private SpriteObject _sprite;
    private SpriteLayer _buttonLayer;
    private TextRenderer _label;
    private bool _isHotkey;

    public override int GetWidth() {
      if (AutoWidth) {
        // Rounds the text width up to a multiple of 16 and adds one spare slice: a width of 37
        // gives 48 + 16 = 64 (4 slices), and exactly 32 gives 48 (3 slices).
        int result = ((_label.TextWidth / 16) * 16);
        while (result < _label.TextWidth) {
          result += 16;
        }
        result += 16;
        // Also updates tilesX, which Render uses for the number of slices.
        tilesX = result / 16;
        return result;
      }
      else {
        return tilesX * 16;
      }
    }
    
    public override bool isInteractable() {
      return true;
    }

    public override int GetHeight() {
      // Height is fixed to one 16-pixel slice.
      return 16;
    }
    
    protected override void Initialize() {
      _sprite = FindSprite("button");
      _buttonLayer = _sprite.FindLayer("base");
      if (_buttonLayer == null) {
        Debug.LogError("Could not find base layer for " + name);
      }
      
      // The label is owned by this button; the Content, FontName, IconOffset and Outline setters
      // write to it.
      _label = new TextRenderer(playerInstance);

      UpdateHotkey();
    }

    protected void UpdateHotkey() {
      // Hotkey mode needs play mode, a ButtonKind other than None and a player on the canvas;
      // canvas must already be set when this runs.
      _isHotkey = Application.isPlaying && ButtonKind != InputButtonKind.None && canvas.playerInstance != null;

      string key = TextAttribute.InsertKey(ButtonKind);
      if (_isHotkey && (_content == null || !_content.StartsWith(key))) {
        // Adds the hotkey glyph in front of _content, unless it is there already (saved with it).
        _content = key + " " + _content;
      } 
    }
    
    protected override void Render(RenderAttributes attributes) {
      SpriteLayer layer = _buttonLayer;
      if (layer == null) {
        return;
      }

      int x1, y1, x2, y2;
      GetRect(out x1, out y1, out x2, out y2);
      
      SpriteColorScheme color = GetColor(WidgetColorKind.Main);
      
      // Hotkey buttons inside a parent skip the slice background and show only their label.
      if (!_isHotkey || Parent == null) {
        for (int x = 0; x < tilesX; x++) {
          // GetSlice3 picks the tile for slice x from its place in the range 0 to tilesX - 1.
          int frameNum = GetSlice3(x, 0, tilesX - 1);
          SpriteTile tile = layer.FindTile(frameNum);
          SpriteFrame frame = tile.FindFrame(0);
          SpritePiece item = SpritePiece.Allocate();
          item.SetFrame(frame);

          int sx = x1 + (x * 16);
          int sy = y1;
        
          FormatPiece(sx, sy, item, attributes, color);
          canvas.Add(item);
        }
      }
      
      // All label settings are reapplied each frame, so changes made through the properties or to
      // Brightness show on the next render.
      _label.TextColor = GetColor(WidgetColorKind.Text);
       _label.LinkColor = GetColor(WidgetColorKind.Link);
      _label.Content = Content;
      _label.Outline = Outline;
      _label.LayerOffset = 1;
      _label.brightness = Brightness;
      _label.Font = FontName;
      _label.VerticalOffset = VerticalOffset;
      _label.IconOffset = IconOffset;

      // The label spans the button's rect and is centered both ways; AutoWidth is passed on to it.
      _label.SetRect(x1, y1, x2, y2, AutoWidth);
      _label.Render(canvas, attributes, WidgetHorizontalAlign.Center, WidgetVerticalAlign.Center);
    }
    
    public override bool OnInteract(int touchX, int touchY) {
      // With an Interact listener, the tap starts the click sound and flash, and the event comes
      // later; without one, the base class handles it. Either way the tap is reported as consumed.
      if (HasEvent(WidgetEvent.Interact)) {
        OnActivate();
      }
      else {
        base.OnInteract(touchX, touchY);
      }
      return true;
    }
    
    private void OnActivate() {
      canvas.PlaySFX("gui_click");

      float duration = 0.3f;

      // Brightness starts at 0 and eases toward -2 over 0.3 s in Dual mode; the Interact event
      // fires only when that tween finishes.
      Brightness = 0;
      Brightness_Ease.Transition(-2, duration, 0.0f, EaseMode.Dual, EasingType.Linear)
        .OnFinish(() => {
          EventNotify(WidgetEvent.Interact);
        });
    }
    
    protected override void Update() {
      base.Update();
      AutoFocus();     
      
      // Hotkey trigger: the bound input button was pressed this frame.
      if (ButtonKind != InputButtonKind.None && canvas.playerInstance != null && canvas.playerInstance.Input.Buttons[ButtonKind].WasPressed) {
        if (!Visible)
          return;
        if (isModalFiltered)
          return;
        if (!Application.isPlaying)
          return;
        if (canvas.playerInstance == null)
          return;
        // While the flash tween runs, further presses are ignored, so a held or repeated key
        // cannot queue several Interact events.
        if (HasTweens())
          return;
          
        // Routing through OnInteract makes a hotkey press behave like a tap on the button.
        OnInteract(canvas.inputX, canvas.inputY);
      }
    }
    
    public override bool OnInput(InputButtonKind buttonKind) {
      // Only the primary action is handled. It is consumed even for hotkey buttons, which activate
      // only through their own key in Update.
      if (buttonKind != InputButtonKind.PrimaryAction) {
        return false;
      }
      if(ButtonKind == InputButtonKind.None){
      OnActivate();
      }
      return true;
    }
    
    protected override void SaveProperties(XMLNode root) {
      base.SaveProperties(root);
      root.AddValue("autoWidth", _autoWidth);
      root.AddValue("content", _content);
      root.AddValue("fontName", _fontName);
      root.AddValue("verticalOffset", _verticalOffset);
      root.AddValue("iconOffset", _iconOffset);
      root.AddValue("outline", _outline);
      root.AddValue("buttonKind", _buttonKind);
    }

    public override void Cache() {
      base.Cache();
      if (_sprite != null)
        _sprite.Cache();
      if (_label != null) {
        // The font is applied before caching so the label caches the font in use.
        _label.Font = FontName;
        _label.Cache();
      }
    }
  }
}
