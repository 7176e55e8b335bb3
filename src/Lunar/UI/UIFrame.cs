/*
 * An invisible container widget: it draws nothing, reports itself as not solid, and when autoWidth
 * or autoHeight is set it takes that dimension from the parent rect instead of the base widget
 * size. Each flag's setter requests a layout change only when the value actually differs.
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.Utils;
using Lunar.Sprites;

namespace Lunar.UI
{
  public class UIFrame : UIWidget
  {
    [SerializeField] private bool _autoWidth;

    [SerializeField] private bool _autoHeight;

    public bool autoWidth
    {
      get
      {
        return _autoWidth;
      }

      set
      {
        if (_autoWidth == value)
        {
          return;
        }

        _autoWidth = value;
        RequestChange();
      }
    }

    public bool autoHeight
    {
      get
      {
        return _autoHeight;
      }

      set
      {
        if (_autoHeight == value)
        {
          return;
        }

        _autoHeight = value;
        RequestChange();
      }
    }

    public override int GetWidth()
    {
      if (_autoWidth)
      {
        // Spans the parent's full width, e.g. a parent rect from 10 to 170 gives 160.
        GetParentRect(out int px1, out int py1, out int px2, out int py2);

        return px2 - px1;
      }
      else
      {
        return base.GetWidth();
      }
    }

    public override int GetHeight()
    {
      if (_autoHeight)
      {
        GetParentRect(out int px1, out int py1, out int px2, out int py2);

        return py2 - py1;
      }
      else
      {
        return base.GetHeight();
      }
    }

    public override bool isSolid()
    {
      return false;
    }

    protected override void Initialize()
    {
      // Nothing to do
    }

    protected override void Render(RenderAttributes attributes)
    {
    }
  }
}
