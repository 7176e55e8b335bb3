/*
 * Draws a tiled background that scrolls across the widget's rect over time, using tile 0 of the
 * "base" layer of the "background" sprite. Initialize looks up the sprite and layer once. Render
 * rebuilds the whole grid of pieces each frame from Time.time and the two speeds. Both speeds are
 * saved to XML, and changing either one calls RequestChange.
 */
using UnityEngine;
using Lunar.XML;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.Graphics;

namespace Lunar.UI
{
  public class UIBackground: UIFrame
  {
    public int HorizontalSpeed {
      get {
        return _horizontalSpeed;
      }
      set {
      if (_horizontalSpeed == value) {
        return;
      }
        _horizontalSpeed = value;
        RequestChange();
      }
    }

    public int VerticalSpeed {
      get {
        return _verticalSpeed;
      }
      set {
      if (_verticalSpeed == value) {
        return;
      }
        _verticalSpeed = value;
        RequestChange();
      }
    }

    [SerializeField]
    private int _horizontalSpeed;
    [SerializeField]
    private int _verticalSpeed;
    
    private SpriteObject _sprite;
    private SpriteLayer _layer;

    protected override void Initialize() {
      _sprite = FindSprite("background");
      _layer = _sprite.FindLayer("base");
    }
    
    private float CalculateOffset() {
      float speed = 0.2f;
      float val = Time.time * speed;
      
      return MathUtils.Frac(val);
    }
    
    protected override void Render(RenderAttributes attributes) {
      int x1, y1, x2, y2;
      GetRect(out x1, out y1, out x2, out y2);

      int frameNum = 0;
      SpriteTile tile = _layer.FindTile(frameNum);
      if (tile == null) {
        return;
      }
      
      // Counts the tiles needed to cover the rect, rounded up: a width of 100 with 16-pixel tiles
      // gives 7.
      int hCount = Mathf.CeilToInt((float)GetWidth() / (float)tile.Width);
      int vCount = Mathf.CeilToInt((float)GetHeight() / (float)tile.Height);

      // Speeds act as pixels per second: a speed of 10 at 3.55 s gives an offset of 35.5.
      float xOffset = Time.time * _horizontalSpeed;
      float yOffset = Time.time * _verticalSpeed;

      // The float is truncated toward zero and wrapped to less than one tile, keeping its sign,
      // since * and % bind left to right: 35.5 becomes 35 % 16 = 3, and -35.5 becomes -3.
      int offsetX = MathUtils.Sign(xOffset) * (int)Mathf.Abs(xOffset) % tile.Width;
      int offsetY = MathUtils.Sign(yOffset) * (int)Mathf.Abs(yOffset) % tile.Height;
      
      SpriteColorScheme color = GetColor(WidgetColorKind.Main);
     
      // One extra tile on each side (-1 through the count) keeps the edges covered while the grid
      // is shifted by up to a tile in either direction.
      for (int y = -1; y <= vCount; y++) {
        for (int x = -1; x <= hCount; x++) {
          // Every tile shows the same frame, picked from the current time.
          int frameIndex = tile.CalculateFrameNumber(Time.time, 2.0f, true, false);
          SpriteFrame frame = tile.FindFrame(frameIndex);
          SpritePiece item = SpritePiece.Allocate();
          item.SetFrame(frame);

          int tx = x1 + (x * tile.Width) + offsetX;
          int ty = y1 + (y * tile.Height) + offsetY;
          
          FormatPiece(tx, ty, item, attributes, color);
          canvas.Add(item);
        }
      }
    }
    
    protected override void SaveProperties(XMLNode root) {
      base.SaveProperties(root);
      root.AddValue("horizontalSpeed", _horizontalSpeed);
      root.AddValue("verticalSpeed", _verticalSpeed);
    }
  }
}
