/*
 * Draws the focus cursor at the canvas's focused widget rather than at its own rect. When focus
 * moves, or ForceAnimation is called, the cursor slides from its last resting position to the new
 * focus point over 0.1 s, using an EaseValue on the widget clock. Otherwise it sits on the focus
 * point and records it as the start of the next slide.
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.Sprites;
using Lunar.Utils;

namespace Lunar.UI
{
  public class UICursor: UIWidget
  {
    /// <summary>
    /// Shared by all cursors: shifts the sprite left by this fraction of a 16-pixel tile, 8 pixels
    /// at 0.5.
    /// </summary>
    public static float FocusOffsetX = 0.5f;
    
    /// <summary>
    /// True while a slide is in progress.
    /// </summary>
    public bool isBusy {
      get {
        if (_movement == null) {
          return false;
        }
        return _movement.Active;
      }
    }
    
    private SpriteLayer _layer;
    private SpriteTile _tile;
    
    private UIWidget _oldFocus;
    private int _oldX;
    private int _oldY;
    private bool _shouldAnimate;
    private EaseValue _movement;
    
    public void ForceAnimation() {
      _shouldAnimate = true;
    }

    protected override void Render(RenderAttributes attributes) {
      if (canvas.Focus == null || _tile == null)
        return;
      
      if (_oldFocus == null) {
        _oldFocus = canvas.Focus;
      }
      
      if (canvas.Focus != _oldFocus) {
        _oldFocus = canvas.Focus;
        _shouldAnimate = true;
      }
      
      int x;
      int y;

      if (_shouldAnimate) {

        // The tween is started only once per slide, and its finish callback ends the slide.
        if (!_movement.Active) {
          _movement.SetValue(0);
          
          _movement
            .Transition(1.0f, 0.1f, 0.0f, EaseMode.Single, EasingType.Linear)
            .SetCallback(TweenCallbackPhase.Finish, () => {
              _shouldAnimate = false;
            });
        }
     
        int tx;
        int ty;
        canvas.Focus.GetFocusPosition(out tx, out ty);

        // The target is read every frame, so a moving focus is followed: going from 10 to 50, the
        // cursor is at 30 when t = 0.5.
        float t = _movement.Value;

        x = (int)Mathf.Lerp(_oldX, tx, t);
        y = (int)Mathf.Lerp(_oldY, ty, t);
      }
      else {
        canvas.Focus.GetFocusPosition(out x, out y);
        // Only the resting position is recorded, so a slide always starts from where the cursor
        // last stood.
        _oldX = x;
        _oldY = y;
      }
            
      x -= (int)(16.0f * FocusOffsetX);
      
      int frameNum = _tile.CalculateFrameNumber(Time.time, 1.0f, true, false);
      SpriteFrame frame = _tile.FindFrame(frameNum);
      SpritePiece item = SpritePiece.Allocate();
      item.SetFrame(frame);

      FormatPiece(x, y, item, attributes, GetColor(WidgetColorKind.Main));
      
      canvas.Add(item);
    }
    
    protected override void Initialize() {
      // Created before the sprite check so Render can always use it; a missing sprite leaves _tile
      // null, and Render then draws nothing.
      _movement = new EaseValue(clock, 0.0f);
      
      SpriteObject sprite = FindSprite("cursor");
      if (sprite == null) {
        return;
      }
      
      _layer = sprite.FindLayer("base");
      _tile = _layer.FindTile(0);

      // Hides the system mouse pointer.
      Cursor.visible = false;
    }
    
    protected override bool hasModal() {
      return canvas.Modal != null;
    }
    
    public override bool isSerializable() {
      return false;
    }
    
    public override bool isSolid() {
      return false;
    }

    /// <summary>
    /// The cursor is drawn at the focused widget, not at its own rect, so it takes no taps.
    /// </summary>
    public override bool Intersects(int touchX, int touchY) {
      return false;
    }
  }
}
