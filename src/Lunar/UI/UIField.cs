/*
 * A text input widget drawn as a row of 16-pixel field tiles, flanked by subtract and add arrows
 * when the mask is Number and both arrow layers were found. Initialize looks up the sprite layers
 * and builds a TextRenderer with FilterChar as its character mask, so Password fields can show '*'
 * while Content keeps the real text. Render draws the tiles and records the field's horizontal
 * span in _fieldX1 and _fieldX2. OnInteract then uses that span to decide whether a touch focuses
 * the field or steps the number. Content changes from the spinner touches, from Update's
 * empty-number default and from the on-screen keyboard callback that OnInput opens.
 */
using System;
using UnityEngine;
using Lunar.Graphics;
using Lunar.Input;
using Lunar.Sprites;

namespace Lunar.UI
{
  public class UIField : UIWidget
  {
    [SerializeField] private string _title = null;

    [SerializeField] private int _maxChars;

    [SerializeField] private InputFieldMask _mask;

    [SerializeField] private string _hint;

    /// <summary>
    /// Created in Initialize; the Content setter writes to it directly, so Content must not be set
    /// before Initialize has run.
    /// </summary>
    private TextRenderer _label;

    private string _content;

    private SpriteObject _fieldSprite;

    private SpriteLayer _fieldLayer;

    private SpriteObject _spinnerSprite;

    private SpriteLayer _spinnerLeftLayer;

    private SpriteLayer _spinnerRightLayer;

    /// <summary>
    /// Screen X of the first field tile in the last Render; OnInteract compares touches against it,
    /// so it only holds a real position once the widget has rendered.
    /// </summary>
    private int _fieldX1;

    /// <summary>
    /// X just past the last field tile drawn, which is cx after its final advance; OnInteract uses
    /// it as the right edge of the field.
    /// </summary>
    private int _fieldX2;

    /// <summary>
    /// The string displayed by this field
    /// </summary>
    public string Content
    {
      get
      {
        return _content;
      }

      set
      {
        // Equal non-null strings skip the update, while any change to or from null still assigns
        // and requests a redraw.
        if (_content != null && value != null && _content.Equals(value))
        {
          return;
        }

        _content = value;
        // Render never sets the label's text, so the new value has to be pushed to the label here.
        _label.Content = value;

        RequestChange();
      }
    }

    public string Title
    {
      get
      {
        return _title;
      }

      set
      {
        if (_title != null && value != null && _title.Equals(value))
        {
          return;
        }
        _title = value;
        RequestChange();
      }
    }

    public int MaxChars
    {
      get
      {
        return _maxChars;
      }

      set
      {
        if (_maxChars == value)
        {
          return;
        }

        _maxChars = value;
        RequestChange();
      }
    }

    public InputFieldMask Mask
    {
      get
      {
        return _mask;
      }

      set
      {
        if (_mask == value)
        {
          return;
        }

        _mask = value;
        RequestChange();
      }
    }

    public string Hint
    {
      get
      {
        return _hint;
      }

      set
      {
        if (_hint != null && value != null && _hint.Equals(value))
        {
          return;
        }

        _hint = value;
        RequestChange();
      }
    }

    public override bool isInteractable()
    {
      return true;
    }

    public override int GetWidth()
    {
      // One 16-pixel tile per tilesX, e.g. tilesX = 5 gives 80 pixels, and in Number mode two of
      // those tiles go to the arrows.
      return tilesX * 16;
    }

    public override int GetHeight()
    {
      return 16;
    }

    protected override void Initialize()
    {
      // A missing sprite leaves its layers null: with no field layer Render draws nothing, and
      // with no spinner layers the arrows are skipped.
      _fieldSprite = FindSprite("field", true);

      if (_fieldSprite != null)
      {
        _fieldLayer = _fieldSprite.FindLayer("base");
      }

      _spinnerSprite = FindSprite("spinner", true);

      if (_spinnerSprite != null)
      {
        _spinnerLeftLayer = _spinnerSprite.FindLayer("subtract");
        _spinnerRightLayer = _spinnerSprite.FindLayer("add");
      }

      _label = new TextRenderer(this.playerInstance);
      _label.SetMaskFilter(new TextRenderer.CharMaskDelegate(this.FilterChar));
    }

    protected override void Render(RenderAttributes attributes)
    {
      SpriteLayer layer = _fieldLayer;

      if (layer == null)
      {
        return;
      }

      int x1;
      int y1;
      int x2;
      int y2;
      GetRect(out x1, out y1, out x2, out y2);

      SpriteColorScheme scheme = this.GetColor(WidgetColorKind.Main);

      bool spinner = false;

      // Arrows are drawn only when both spinner layers exist; otherwise a Number field renders as
      // a plain field across its whole width.
      if (_mask == InputFieldMask.Number
      && _spinnerLeftLayer != null
      && _spinnerRightLayer != null)
      {
        // Draw subtraction

        SpriteTile tile = _spinnerLeftLayer.FindTile(0);
        SpriteFrame frame = tile.FindFrame(0);

        if (frame != null)
        {
          SpritePiece piece = SpritePiece.Allocate();
          piece.SetFrame(frame);

          this.FormatPiece(x1, y1, piece, attributes, scheme);
          canvas.Add(piece);
        }

        // Draw addition

        tile = _spinnerRightLayer.FindTile(0);
        frame = tile.FindFrame(0);

        if (frame != null)
        {
          SpritePiece piece = SpritePiece.Allocate();
          piece.SetFrame(frame);

          // The add arrow takes the last 16 pixels of the rect, matching the subtract arrow placed
          // at x1.
          this.FormatPiece(x2 - 16, y1, piece, attributes, scheme);
          canvas.Add(piece);
        }

        spinner = true;
      }

      // With arrows the field skips the first and last tile, e.g. tilesX = 5 draws field tiles
      // 1..3 instead of 0..4.
      int tileX1 = spinner ? 1 : 0;
      int tileX2 = spinner ? tilesX - 2: tilesX - 1;

      int cx = x1 + tileX1 * 16;
      int cy = y1;

      for (int ax = tileX1; ax <= tileX2; ax++)
      {
        int type;

        // Type 0 is the left cap, 2 the right cap and 1 the middle, and the left cap's X is
        // recorded for hit testing; with a single tile, ax matches both ends and takes the left
        // cap.
        if (ax == tileX1)
        {
          type = 0;
          _fieldX1 = cx;
        }
        else
        if (ax == tileX2)
        {
          type = 2;
        }
        else
        {
          type = 1;
        }

        SpriteTile tile = layer.FindTile(type);
        SpriteFrame frame = tile.FindFrame(0);

        if (frame != null)
        {
          SpritePiece piece = SpritePiece.Allocate();
          piece.SetFrame(frame);

          this.FormatPiece(cx, cy, piece, attributes, scheme);
          // cx advances only when a frame was drawn, so a missing frame shifts later tiles left
          // and pulls _fieldX2 in.
          cx += tile.AdvanceX;
          canvas.Add(piece);
        }
      }

      _fieldX2 = cx;

      _label.TextColor = this.GetColor(WidgetColorKind.Text);
      _label.LinkColor = this.GetColor(WidgetColorKind.Link);
      _label.brightness = Brightness;
      // The label is centred over the whole widget rect, arrows included, not just over the field
      // tiles.
      _label.SetRect(x1, y1, x2, y2);
      _label.Render(this.canvas, attributes, WidgetHorizontalAlign.Center, WidgetVerticalAlign.Center);
    }

    protected override void Update()
    {
      base.Update();

      this.AutoFocus();

      // An empty or null Content on a Number field becomes "0" on the next update, and that
      // assignment requests a redraw.
      if (_mask == InputFieldMask.Number && String.IsNullOrEmpty(this.Content))
      {
        this.Content = "0";
      }
    }

    public override bool OnInteract(int touchX, int touchY)
    {
      base.OnInteract(touchX, touchY);

      // Touches inside the recorded field span, with both edges inclusive, take focus instead of
      // stepping the value.
      if (touchX >= _fieldX1 && touchX <= _fieldX2)
      {
        // The player has touched the actual field

        canvas.SetFocus(this);
        return true;
      }

      if (_mask == InputFieldMask.Number)
      {
        // If the text doesn't parse, number stays 0, so a left touch yields "0" and a right touch
        // yields "1".
        int.TryParse(this.Content, out var number);

        if (touchX < _fieldX1)
        {
          // The player has touched the left spinner

          if (number > 0)
          {
            number--;
          }
        }
        else
        if (touchX > _fieldX2)
        {
          // The player has touched the right spinner

          number++;
        }

        // The sound plays even when the value is unchanged, e.g. a left touch at 0, in which case
        // the Content setter returns early.
        this.Content = number.ToString();
        canvas.PlaySFX("gui_rollover", true);
        return true;
      }

      // Fields with other masks ignore touches outside the field span.
      return false;
    }

    /// <summary>
    /// Password shows every character as '*'; every other mask passes characters through unchanged.
    /// </summary>
    protected char FilterChar(char c)
    {
      if (_mask == InputFieldMask.Password)
      {
        return '*';
      }

      return c;
    }

    public override bool OnInput(InputButtonKind buttonKind)
    {
      if (buttonKind == InputButtonKind.PrimaryAction)
      {
        // Activate the on-screen keyboard when the "A" button has been pressed

        if (canvas.Keyboard.Hidden)
        {
          // The field's text changes only when the keyboard runs this callback, so until then the
          // field keeps its old text.
          canvas.Keyboard.Show(
            this.Content,
            this.Title,
            delegate ()
            {
              // Copy keyboard content

              this.Content = canvas.Keyboard.Content;
            },
            UIKeyboardSet.Letters | UIKeyboardSet.Symbols | UIKeyboardSet.Numbers,
            true);

          return true;
        }
      }
      
      return false;
    }

    protected override void SaveProperties(Lunar.XML.XMLNode root)
    {
      base.SaveProperties(root);

      // Line breaks are stored as <br> in the saved value, and null content is saved as null.
      root.AddValue("content", _content == null ? null : _content.Replace("\n", "<br>"));
      root.AddValue("title", _title);
      root.AddValue("maxChars", _maxChars);
      root.AddValue("mask", _mask);
      root.AddValue("hint", _hint);
    }
  }
}
