/*
 * A horizontal progress bar 16 pixels tall built from tilesX tiles. Each tile draws its
 * empty-layer frame, and when Percent is above 0 a full-layer frame on top. Below 100 that full
 * frame is clipped to the filled fraction of the rect. Render relies on the sprite and both layers
 * that Initialize looked up.
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.Sprites;

namespace Lunar.UI
{
  public class UIGauge : UIWidget
  {
    [SerializeField] private int _percent = 50;

    private SpriteObject _sprite;

    private SpriteLayer _emptyLayer;

    private SpriteLayer _fullLayer;

    public int Percent
    {
      get
      {
        return _percent;
      }

      set
      {
        if (_percent == value)
        {
          return;
        }

        _percent = value;
        RequestChange();
      }
    }
    public override int GetHeight()
    {
      // Always 16 pixels tall

      return 16;
    }

    protected override void Initialize()
    {
      _sprite = FindSprite("gauge", true);
      _emptyLayer = _sprite.FindLayer("empty");
      _fullLayer = _sprite.FindLayer("full");
    }

    protected override void Render(RenderAttributes attributes)
    {
      GetRect(out int x1, out int y1, out int x2, out int y2);

      this.ClipMode = WidgetClipMode.None;

      int cx = x1;
      // Right edge of the filled part, e.g. an 80-pixel rect at Percent 25 gives maxX = x1 + 20.
      int maxX = x1 + (int)((x2 - x1) * ((float)this.Percent * 0.01f));

      SpriteColorScheme scheme = this.GetColor(WidgetColorKind.Main);

      for (int ax = 0; ax < tilesX; ax++)
      {
        // The tile variant depends on the tile's place in the row, so the empty and full layers
        // use matching shapes.
        int tileType = GetSlice3(ax, 0, tilesX - 1);

        SpriteTile tile = _emptyLayer.FindTile(tileType);
        SpriteFrame frame = tile.FindFrame(0);

        SpritePiece piece = SpritePiece.Allocate();
        piece.SetFrame(frame);

        int pieceX = cx;
        int pieceY = y1;

        this.FormatPiece(pieceX, pieceY, piece, attributes, scheme);

        // Empty tiles are never clipped, so the whole track always shows.
        piece.clip = false;
        this.canvas.Add(piece);

        if (this.Percent > 0)
        {
          tile = _fullLayer.FindTile(tileType);
          frame = tile.FindFrame(0);

          piece = SpritePiece.Allocate();
          piece.SetFrame(frame);

          this.FormatPiece(pieceX, pieceY, piece, attributes, scheme);

          // At 100 the full tiles stay unclipped; below that they are cut at maxX, so tiles wholly
          // past maxX vanish and the tile straddling it is drawn in part.
          if (this.Percent < 100)
          {
            piece.clip = true;
            piece.clip_x1 = x1;
            piece.clip_x2 = maxX;
            piece.clip_y1 = y1;
            piece.clip_y2 = y2;
          }

          this.canvas.Add(piece);
        }

        // The advance comes from the last tile fetched, which is the full-layer tile whenever
        // Percent is above 0.
        cx += tile.AdvanceX;
      }
    }

    protected override void SaveProperties(Lunar.XML.XMLNode root)
    {
      base.SaveProperties(root);

      root.AddValue("percent", _percent);
    }

    public override bool isSolid()
    {
      return false;
    }

    public override void Cache()
    {
      base.Cache();

      if (_sprite != null)
      {
        // Also caches the gauge sprite, but only if Initialize found one.
        _sprite.Cache();
      }
    }
  }
}
