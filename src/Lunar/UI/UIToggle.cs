/*
 * Holds an on/off state, drawn as frame 0 of tile 1 (on) or tile 0 (off) of the "base" layer of
 * the sprite that GetTargetSprite names, which subclasses can override. Render draws nothing when
 * the sprite or layer lookup in Initialize failed. Primary action or a tap plays a sound, flashes
 * brightness and flips Selected, which is saved as "selected".
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.XML;

namespace Lunar.UI
{
  /// <summary>
  /// A box that is on or off: PrimaryAction or a tap flips it. Its sprite's "base" layer holds the
  /// off box as tile 0 and the on box as tile 1.
  /// </summary>
  public class UIToggle : UIWidget
  {
    [SerializeField] private bool _selected;

    private SpriteObject _sprite;
    private SpriteLayer _layer;

    /// <summary>
    /// Every change raises the Change event.
    /// </summary>
    public bool Selected
    {
      get
      {
        return _selected;
      }

      set
      {
        if (_selected == value)
        {
          return;
        }

        _selected = value;
        RequestChange();
        EventNotify(WidgetEvent.Change);
      }
    }

    protected virtual string GetTargetSprite()
    {
      return "toggle";
    }

    public override bool isInteractable()
    {
      return true;
    }

    public override int GetHeight()
    {
      return 16;
    }

    protected override void Initialize()
    {
      _sprite = FindSprite(GetTargetSprite());
      _layer = _sprite != null ? _sprite.FindLayer("base") : null;
    }

    protected override void Render(RenderAttributes attributes)
    {
      if (_layer == null)
      {
        return;
      }

      GetRect(out int x1, out int y1, out int x2, out int y2);

      // A missing tile leaves the widget undrawn.
      SpriteTile tile = _layer.FindTile(_selected ? 1 : 0);
      if (tile == null)
      {
        return;
      }

      SpritePiece piece = SpritePiece.Allocate();
      piece.SetFrame(tile.FindFrame(0));
      FormatPiece(x1, y1, piece, attributes, GetColor(WidgetColorKind.Main));
      canvas.Add(piece);
    }

    public override bool OnInput(InputButtonKind buttonKind)
    {
      if (buttonKind != InputButtonKind.PrimaryAction)
      {
        return false;
      }

      canvas.PlaySFX("gui_toggle");

      // Brightness restarts at 0 and, in Dual mode, eases to -2 and back to 0 within 0.3 s.
      Brightness = 0;
      Brightness_Ease.Transition(-2, 0.3f, 0, EaseMode.Dual, EasingType.Linear);
      // Going through the property rather than the field makes the flip request a redraw and raise
      // Change.
      Selected = !Selected;

      return true;
    }

    public override bool OnInteract(int touchX, int touchY)
    {
      base.OnInteract(touchX, touchY);

      // A tap takes the same path as the button, so it gives the same sound, flash and flip.
      OnInput(InputButtonKind.PrimaryAction);

      return true;
    }

    protected override void SaveProperties(XMLNode root)
    {
      base.SaveProperties(root);

      root.AddValue("selected", _selected);
    }

    public override void Cache()
    {
      base.Cache();

      if (_sprite != null)
      {
        _sprite.Cache();
      }
    }
  }
}
