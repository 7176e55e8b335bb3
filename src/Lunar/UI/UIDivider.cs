/*
 * Draws a horizontal divider one 16-pixel row high and tilesX tiles wide from the "base" layer of
 * the "divider" sprite, and reports itself as not solid. Initialize logs an error when the layer
 * is missing, and Render then draws nothing.
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.Sprites;

namespace Lunar.UI
{
  public class UIDivider: UIWidget
  {
    private SpriteObject _sprite;
    private SpriteLayer _layer;

    public override int GetHeight() {
      return 16;
    }

    protected override void Initialize() {
      _sprite = FindSprite("divider");
      _layer = _sprite.FindLayer("base");
      if (_layer == null) {
        Debug.LogError("Could not find base layer for " + name);
      }
    }

    protected override void Render(RenderAttributes attributes) {
      if (_layer == null) {
        return;
      }

      int x1, y1, x2, y2;
      GetRect(out x1, out y1, out x2, out y2);
      
      SpriteColorScheme color = GetColor(WidgetColorKind.Main);
      
      for (int x = 0; x < tilesX; x++) {
        int frameNum;
        // Tile 0 is the left end, 2 the right end and 1 each middle piece; with tilesX of 1, only
        // the left end is drawn.
        if (x == 0) {
          frameNum = 0;
        }
        else if (x == tilesX - 1) {
          frameNum = 2;
        }
        else {
          frameNum = 1;
        }
        SpriteTile tile = _layer.FindTile(frameNum);
        SpriteFrame frame = tile.FindFrame(0);
        SpritePiece item = SpritePiece.Allocate();
        item.SetFrame(frame);

        int sx = x1 + (x * 16);
        int sy = y1;
      
        FormatPiece(sx, sy, item, attributes, color);
        canvas.Add(item);
      }
    }
    
    public override bool isSolid() {
      return false;
    }
  }
}
