/*
 * A value picker 16 pixels tall, with left and right arrows around a text label. Touching an
 * arrow, or pressing the primary action while an arrow has focus, calls DoDecrease or DoIncrease.
 * These step Value with wrap-around between MinValue and MaxValue and skip any candidate the
 * optional filter rejects. Every distinct Value raises WidgetEvent.Change, but the label shows
 * Content, which this class never derives from Value. Keyboard focus moves between the two arrows
 * through _focusRight before navigation leaves the widget.
 */
using UnityEngine;
using Lunar.Graphics;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.XML;

namespace Lunar.UI
{
  public class UISpinner : UIWidget
  {
    [SerializeField] protected string _content;

    [SerializeField] private int _currentValue;

    [SerializeField] private int _minValue = 0;

    [SerializeField] private int _maxValue = 10;

    [SerializeField] private WidgetHorizontalAlign _textAlign = WidgetHorizontalAlign.Center;

    protected SpriteObject _spinnerSprite;

    protected SpriteLayer _leftLayer;

    protected SpriteLayer _rightLayer;

    /// <summary>
    /// Optional predicate called as filter(this, candidate); returning false makes the step move on
    /// past that candidate.
    /// </summary>
    public SpinnerFilter filter;

    private TextRenderer _label;

    /// <summary>
    /// Which arrow has keyboard focus: false is the left (decrease) arrow and true is the right
    /// (increase) one. It sets the cursor position and decides what the primary action does.
    /// </summary>
    private bool _focusRight;

    /// <summary>
    /// The content of this spinner
    /// </summary>
    public string Content
    {
      get
      {
        return _content;
      }

      set
      {
        // Equal non-null strings skip the update, while changes to or from null always assign and
        // request a redraw.
        if (_content != null && value != null && _content == value)
        {
          return;
        }

        _content = value;
        // Written directly to the label, so this setter needs Initialize to have created it;
        // Render also copies Content into the label on every draw.
        _label.Content = value;

        RequestChange();
      }
    }

    /// <summary>
    /// The current spinner value.
    /// This value is checked against <see cref="MinValue"/> and <see cref="MaxValue"/>.
    /// </summary>
    public int Value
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

        // The change event fires before the redraw request, for every distinct value, including
        // values set from code.
        EventNotify(WidgetEvent.Change);
        RequestChange();
      }
    }

    /// <summary>
    /// The minimum spinner value.
    /// </summary>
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

    /// <summary>
    /// The maximum spinner value.
    /// </summary>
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

    /// <summary>
    /// Alignment of <see cref="Content"/>
    /// </summary>
    public WidgetHorizontalAlign TextAlign
    {
      get
      {
        return _textAlign;
      }

      set
      {
        if (_textAlign == value)
        {
          return;
        }

        _textAlign = value;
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
      _label = new TextRenderer(this.playerInstance);

      // This sprite's layers are named left and right, and Render reads both without checking
      // them.
      _spinnerSprite = FindSprite("spinner", true);
      _leftLayer = _spinnerSprite.FindLayer("left");
      _rightLayer = _spinnerSprite.FindLayer("right");
    }

    /// <summary>
    /// Draws this spinner
    /// </summary>
    /// <param name="attributes"></param>
    protected override void Render(RenderAttributes attributes)
    {
      this.GetRect(out int x1, out int y1, out int x2, out int y2);

      // Get current color scheme
      SpriteColorScheme scheme = this.GetColor(WidgetColorKind.Main);

      SpriteTile tile = null;
      SpriteFrame frame = null;

      tile = _leftLayer.FindTile(0);
      frame = tile.FindFrame(0);

      SpritePiece piece = SpritePiece.Allocate();
      piece.SetFrame(frame);

      this.FormatPiece(x1, y1, piece, attributes, scheme);
      canvas.Add(piece);

      tile = _rightLayer.FindTile(0);
      frame = tile.FindFrame(0);

      piece = SpritePiece.Allocate();
      piece.SetFrame(frame);

      // The right arrow takes the last 16 pixels of the rect.
      this.FormatPiece(x2 - 16, y1, piece, attributes, scheme);
      canvas.Add(piece);

      int sidePadding = 16;

      _label.Content = this.Content;
      _label.TextColor = this.GetColor(WidgetColorKind.Text);
      // The label is inset 24 pixels (1.5 × sidePadding) on each side, e.g. a 96-pixel rect leaves
      // 48 pixels for text.
      _label.SetRect(
        (int)(x1 + sidePadding * 1.5f), y1, (int)(x2 - sidePadding * 1.5f), y2);

      _label.Render(canvas, attributes, this.TextAlign, WidgetVerticalAlign.Center);
    }

    private void DoDecrease()
    {
      // Play sound

      canvas.PlaySFX("gui_toggle");

      // Check if this spinner passes

      int lastValue = this.Value;

      bool canDecrease = true;
      int newValue = lastValue;

      // Steps down one at a time, jumping to MaxValue after MinValue, until the filter accepts a
      // candidate or the search comes back to the start value. E.g. with range 0..3, value 1 and a
      // filter rejecting 0, it tries 0 (rejected) and then 3 (accepted).
      do
      {
        if (newValue > this.MinValue)
        {
          newValue--;
        }
        else
        {
          newValue = this.MaxValue;
        }

        if (this.filter != null)
        {
          canDecrease = this.filter.Invoke(this, newValue);
        }

        // Coming back to lastValue ends the search, leaving Value unchanged.
        if (lastValue == newValue)
        {
          break;
        }
      }
      while (!canDecrease);

      // Update content if necessary

      if (lastValue != newValue)
      {
        // Only a different value is written, so Change isn't raised when the search ends where it
        // started.
        this.Value = newValue;
      }
    }

    private void DoIncrease()
    {
      // Play sound

      canvas.PlaySFX("gui_toggle");

      // Check if this spinner passes

      int lastValue = this.Value;

      int newValue = lastValue;
      bool canIncrease = true;

      // Mirrors DoDecrease but steps up and wraps from MaxValue to MinValue, e.g. range 0..3 at
      // value 3 moves to 0.
      do
      {
        if (newValue < this.MaxValue)
        {
          newValue++;
        }
        else
        {
          newValue = this.MinValue;
        }

        if (this.filter != null)
        {
          canIncrease = this.filter.Invoke(this, newValue);
        }

        if (lastValue == newValue)
        {
          break;
        }
      }
      while (!canIncrease);

      // Update content if necessary

      if (lastValue != newValue)
      {
        this.Value = newValue;
      }
    }

    /// <summary>
    /// Called by the UI canvas when the widget has been touched
    /// </summary>
    /// <param name="touchX"></param>
    /// <param name="touchY"></param>
    public override bool OnInteract(int touchX, int touchY)
    {
      base.OnInteract(touchX, touchY);

      this.GetRect(out int x1, out int y1, out int x2, out int y2);

      // Only the outer 16 pixels on each side act as arrows; a touch on the label changes nothing
      // but is still consumed.
      if (touchX <= x1 + 16)
      {
        // Decrement value

        DoDecrease();
      }
      else
      if (touchX >= x2 - 16)
      {
        // Increment value

        DoIncrease();
      }

      return true;
    }

    public override void GetFocusPosition(out int x, out int y)
    {
      this.GetRect(out int x1, out int y1, out int x2, out int y2);

      // The focus cursor sits on whichever arrow _focusRight selects.
      if (_focusRight)
      {
        x = x2 - 16;
      }
      else
      {
        x = x1;
      }

      y = y1;
    }

    public override void NavigateLeft()
    {
      // Moving left from the right arrow only shifts focus to the left arrow; from the left arrow,
      // base navigation takes focus out of the widget.
      if (_focusRight == true)
      {
        _focusRight = false;

        canvas.PlaySFX("gui_cursor");
        canvas.Cursor.ForceAnimation();
      }
      else
      {
        base.NavigateLeft();
      }
    }
    public override void NavigateRight()
    {
      // Moving right from the left arrow only shifts focus to the right arrow; from the right
      // arrow, base navigation takes focus out of the widget.
      if (_focusRight == false)
      {
        _focusRight = true;

        canvas.PlaySFX("gui_cursor");
        canvas.Cursor.ForceAnimation();
      }
      else
      {
        base.NavigateRight();
      }
    }

    /// <summary>
    /// Implements input handling.
    /// To be called by a UI canvas.
    /// </summary>
    /// <param name="buttonKind"></param>
    /// <returns></returns>
    public override bool OnInput(InputButtonKind buttonKind)
    {
      switch (buttonKind)
      {
        // The primary action steps toward the focused arrow's side; all other buttons are left
        // unhandled.
        case InputButtonKind.PrimaryAction:
        {
          if (_focusRight)
          {
            this.DoIncrease();
          }
          else
          {
            this.DoDecrease();
          }

          return true;
        }
      }

      return false;
    }

    protected override void SaveProperties(Lunar.XML.XMLNode root)
    {
      base.SaveProperties(root);

      // Content is saved separately from currentValue, because this class never rebuilds one from
      // the other.
      root.AddValue("content", _content);
      root.AddValue("currentValue", _currentValue);
      root.AddValue("minValue", _minValue);
      root.AddValue("maxValue", _maxValue);
      root.AddValue("textAlign", _textAlign);
    }
  }
}
