/*
 * A horizontal value slider 16 pixels tall. Render draws a strip of base tiles, then places a
 * handle at the point of the rect matching CurrentValue's position between MinValue and MaxValue.
 * OnInteract maps a touch X back to a value along the same line. The setters store values as
 * given; only OnInteract keeps its result inside the range.
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.XML;

namespace Lunar.UI
{
  public class UISlider : UIWidget
  {
    [SerializeField] private int _currentValue = 50;

    /// <summary>
    /// The minimum slider value
    /// </summary>
    [SerializeField] private int _minValue = 0;

    /// <summary>
    /// The maximum slider value
    /// </summary>
    [SerializeField] private int _maxValue = 100;

    SpriteObject _sprite;

    SpriteLayer _baseLayer;

    SpriteLayer _handleLayer;

    int _handlePos;

    /// <summary>
    /// The current slider value
    /// </summary>
    public int CurrentValue
    {
      get
      {
        return _currentValue;
      }

      set
      {
        if (_currentValue == value)
        {
          return;
        }

        _currentValue = value;
        RequestChange();
      }
    }

    public int MinValue
    {
      get
      {
        return _minValue;
      }

      set
      {
        if (_minValue == value)
        {
          return;
        }

        _minValue = value;
        RequestChange();
      }
    }

    public int MaxValue
    {
      get
      {
        return _maxValue;
      }

      set
      {
        if (_maxValue == value)
        {
          return;
        }

        _maxValue = value;
        RequestChange();
      }
    }

    public override int GetHeight()
    {
      // Always 16 pixels tall

      return 16;
    }

    /// <summary>
    /// Returns true
    /// </summary>
    /// <returns></returns>
    public override bool isInteractable()
    {
      return true;
    }

    /// <summary>
    /// Loads sprite resource files
    /// </summary>
    protected override void Initialize()
    {
      _sprite = FindSprite("slider", true);
      _baseLayer = _sprite.FindLayer("base");

      if (_baseLayer == null)
      {
        // With no base layer the error is logged and Render then returns without drawing anything.
        Debug.LogError("Could not find base layer for " + base.name);
      }

      _handleLayer = _sprite.FindLayer("handle");
    }

    /// <summary>
    /// Draws this slider
    /// </summary>
    /// <param name="attributes"></param>
    protected override void Render(RenderAttributes attributes)
    {
      if (_baseLayer == null)
      {
        return;
      }

      GetRect(out int x1, out int y1, out int x2, out int y2);

      // Get current color scheme
      SpriteColorScheme scheme = this.GetColor(WidgetColorKind.Main);

      // Draw base strip

      for (int ax = 0; ax < tilesX; ax++)
      {
        int type;

        // Type 0 is the left cap, 2 the right cap and 1 the middle; a one-tile slider gets only
        // the left cap.
        if (ax == 0)
        {
          type = 0;
        }
        else
        if (ax == tilesX - 1)
        {
          type = 2;
        }
        else
        {
          type = 1;
        }

        // Tiles are spaced a fixed 16 pixels apart rather than by each tile's advance.
        int pieceX = x1 + ax * 16;
        int pieceY = y1;

        SpriteTile tile = _baseLayer.FindTile(type);
        SpriteFrame frame = tile.FindFrame(0);

        SpritePiece piece = SpritePiece.Allocate();
        piece.SetFrame(frame);

        this.FormatPiece(pieceX, pieceY, piece, attributes, scheme);

        this.canvas.Add(piece);
      }

      // Get handle position

      int pos = x1 + (int)((float)(_currentValue - _minValue) / (float)(_maxValue - _minValue) * (x2 - x1));

      // Draw handle piece

      SpriteTile handleTile = _handleLayer.FindTile(1);
      SpriteFrame handleFrame = handleTile.FindFrame(0);

      int sidePos = 0x20;

      // pos is the value's fraction of the rect width, e.g. range 0..100 with value 25 in a
      // 160-pixel rect gives x1 + 40. Positions within sidePos (0x20) pixels of the left edge snap
      // to x1, and positions beyond x2 - 48 snap to x2 - 16, so near the extremes the handle sits
      // flush against the ends.
      if (pos < x1 + sidePos)
      {
        // Left side

        pos = x1;
      }
      else
      if (pos > x2 - (16 + sidePos))
      {
        // Right side
        pos = x2 - 16;
      }

      _handlePos = pos;

      SpritePiece handlePiece = SpritePiece.Allocate();
      handlePiece.SetFrame(handleFrame);
      this.FormatPiece(pos, y1, handlePiece, attributes, scheme);

      this.canvas.Add(handlePiece);
    }

    public override bool OnInteract(int touchX, int touchY)
    {
      base.OnInteract(touchX, touchY);

      GetRect(out int x1, out int y1, out int x2, out int y2);

      // The touch X becomes a fraction of the rect width clamped to 0..1, so touches past either
      // edge give MinValue or MaxValue. The lerped value is then truncated, e.g. range 0..10, a
      // 100-pixel rect and a touch 37 pixels in give 3.7, stored as 3.
      float div = (float)(touchX - x1) / (float)(x2 - x1);
      div = Mathf.Min(1, div);
      div = Mathf.Max(0, div);

      // The value is truncated towards the minimum.
      CurrentValue = (int)Mathf.Lerp(_minValue, _maxValue, div);

      // Every touch is consumed, even one that leaves the value unchanged.
      return true;
    }

    protected override void SaveProperties(XMLNode root)
    {
      base.SaveProperties(root);

      root.AddValue("currentValue", _currentValue);
      root.AddValue("minValue", _minValue);
      root.AddValue("maxValue", _maxValue);
    }
  }
}
