/*
 * Keeps a text and an outline flag and requests a redraw when either changes. On each Render it
 * copies them, with the widget's text and link colours and brightness, into the TextRenderer made
 * in Initialize and draws it top-left in the widget rect. SaveProperties writes both values.
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.XML;

namespace Lunar.UI
{
  /// <summary>
  /// A label: its Content drawn with a TextRenderer from the top-left of the widget rect, wrapped to
  /// its width.
  /// </summary>
  public class UIText : UIWidget
  {
    [SerializeField] private string _content;
    [SerializeField] private bool _outline;

    private TextRenderer _label;

    public string Content
    {
      get
      {
        return _content;
      }

      set
      {
        // Equal strings skip the redraw only when both are non-null, so assigning null always
        // requests one, even when the content is already null.
        if (_content != null && value != null && _content == value)
        {
          return;
        }

        _content = value;
        RequestChange();
      }
    }

    public bool Outline
    {
      get
      {
        return _outline;
      }

      set
      {
        if (_outline == value)
        {
          return;
        }

        _outline = value;
        RequestChange();
      }
    }

    /// <summary>
    /// Not solid, so a tap on the text reaches its parent.
    /// </summary>
    public override bool isSolid()
    {
      return false;
    }

    protected override void Initialize()
    {
      _label = new TextRenderer(playerInstance);
    }

    protected override void Render(RenderAttributes attributes)
    {
      GetRect(out int x1, out int y1, out int x2, out int y2);

      // Every setting is pushed again on each render, so the renderer draws the current content
      // and colours.
      _label.TextColor = GetColor(WidgetColorKind.Text);
      _label.LinkColor = GetColor(WidgetColorKind.Link);
      _label.Content = _content;
      _label.Outline = _outline;
      _label.brightness = Brightness;
      _label.SetRect(x1, y1, x2, y2);
      _label.Render(canvas, attributes, WidgetHorizontalAlign.Left, WidgetVerticalAlign.Top);
    }

    protected override void SaveProperties(XMLNode root)
    {
      base.SaveProperties(root);

      root.AddValue("content", _content);
      root.AddValue("outline", _outline);
    }

    public override void Cache()
    {
      base.Cache();

      // _label stays null until Initialize has run.
      if (_label != null)
      {
        _label.Cache();
      }
    }
  }
}
