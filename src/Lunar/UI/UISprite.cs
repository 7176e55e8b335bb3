using System;
using System.Collections.Generic;
using UnityEngine;
using Lunar.Graphics;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.XML;

namespace Lunar.UI
{
  /// <summary>
  /// A widget drawing the layers of the sprite named SpriteName, one over the other from its
  /// bottom-left corner. Each UISpriteLayer picks a layer of the sprite by name and animates the
  /// frames of its tile 0.
  /// </summary>
  public class UISprite : UIWidget
  {
    [SerializeField] private List<UISpriteLayer> _layers = new List<UISpriteLayer>();

    private SpriteObject _sprite;

    public int LayerCount
    {
      get { return _layers.Count; }
    }

    public UISpriteLayer AddLayer()
    {
      UISpriteLayer layer = new UISpriteLayer(this);
      _layers.Add(layer);
      RebuildLayers();
      return layer;
    }

    /// <summary>
    /// Prepares the widget first, so the layers of a fresh clone are linked to it.
    /// </summary>
    public UISpriteLayer GetLayer(int index)
    {
      Prepare();

      if (index < 0 || index >= _layers.Count)
      {
        return null;
      }

      return _layers[index];
    }

    /// <summary>
    /// Links every layer to this widget and to the sprite layer of its name.
    /// </summary>
    public void RebuildLayers()
    {
      foreach (UISpriteLayer layer in _layers)
      {
        layer.SetOwner(this);
        layer.reference = _sprite != null ? _sprite.FindLayer(layer.Name) : null;
      }

      RequestChange();
    }

    /// <summary>
    /// The sprite comes from SpriteName itself, not only when OverrideSprite is set.
    /// </summary>
    protected override void Initialize()
    {
      _sprite = string.IsNullOrEmpty(SpriteName) ? null : FindSprite(SpriteName, false);
      RebuildLayers();
    }

    /// <summary>
    /// The frame of the layer's tile at this time: None shows AnimationFrame, Full plays every
    /// frame once per AnimationDuration, Sequence plays the comma-separated frame numbers of
    /// AnimationSequence in the same time, Custom shows AnimationFrame as set by code.
    /// </summary>
    private int GetFrameNumber(UISpriteLayer layer, SpriteTile tile, float time)
    {
      switch (layer.SequenceMode)
      {
        case UISpriteLayerSequenceMode.Full:
          return tile.CalculateFrameNumber(time, layer.AnimationDuration / Math.Max(1, tile.FrameCount), true);

        case UISpriteLayerSequenceMode.Sequence:
          string[] numbers = (layer.AnimationSequence ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
          if (numbers.Length == 0)
          {
            return layer.AnimationFrame;
          }

          int step = (int)(time / (layer.AnimationDuration / numbers.Length)) % numbers.Length;
          int.TryParse(numbers[step].Trim(), out int number);
          return number;

        default:
          return layer.AnimationFrame;
      }
    }

    protected override void Render(RenderAttributes attributes)
    {
      GetRect(out int x1, out int y1, out int x2, out int y2);

      SpriteColorScheme main = GetColor(WidgetColorKind.Main);
      float time = clock != null ? clock.time : Time.time;

      for (int i = 0; i < _layers.Count; i++)
      {
        UISpriteLayer layer = _layers[i];
        SpriteTile tile = layer.reference != null ? layer.reference.FindTile(0) : null;

        if (tile == null)
        {
          continue;
        }

        SpriteFrame frame = tile.FindFrame(GetFrameNumber(layer, tile, time));

        if (frame == null)
        {
          continue;
        }

        // Parented offsets start from the offset of an earlier layer; scrolling offsets wrap
        // every tile size.
        float baseX = 0;
        float baseY = 0;
        UISpriteLayer parentX = GetLayer(layer.HorizontalAnimation.ParentIndex);
        UISpriteLayer parentY = GetLayer(layer.VerticalAnimation.ParentIndex);

        if (layer.HorizontalAnimation.Mode == LayerAnimationMode.Parented && parentX != null)
        {
          baseX = parentX.current_offsetX;
        }

        if (layer.VerticalAnimation.Mode == LayerAnimationMode.Parented && parentY != null)
        {
          baseY = parentY.current_offsetY;
        }

        layer.current_offsetX = layer.HorizontalAnimation.ApplyLayerAnimation(baseX);
        layer.current_offsetY = layer.VerticalAnimation.ApplyLayerAnimation(baseY);

        if (layer.HorizontalAnimation.Wrap && tile.Width > 0)
        {
          layer.current_offsetX %= tile.Width;
        }

        if (layer.VerticalAnimation.Wrap && tile.Height > 0)
        {
          layer.current_offsetY %= tile.Height;
        }

        SpritePiece piece = SpritePiece.Allocate();
        piece.SetFrame(frame);
        FormatPiece(x1 + layer.current_offsetX, y1 + layer.current_offsetY, piece, attributes, layer.OverridePalette ? layer.Palette : main);

        piece.flipHorizontal = layer.Mirror;
        piece.flipVertical = layer.Flip;
        piece.paletteLayer = layer.PaletteLayer;
        piece.alpha *= layer.Alpha;

        canvas.Add(piece);
      }
    }

    /// <summary>
    /// The sprite name is saved even without OverrideSprite, since the widget draws it.
    /// </summary>
    protected override void SaveProperties(XMLNode root)
    {
      base.SaveProperties(root);

      if (!OverrideSprite)
      {
        root.AddValue("spriteName", SpriteName);
      }

      foreach (UISpriteLayer layer in _layers)
      {
        root.AddNode(layer.Save());
      }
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
