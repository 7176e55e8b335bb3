/*
 * Implements an on-screen keyboard window for entering a string. Show resets the window and builds
 * a Latin and a Cyrillic key list on a grid. It also makes the keyboard modal if asked and stores
 * the previous focus. Render places each key at a screen position derived from its grid cell, then
 * draws the title and typed text above the keys; those positions drive touch hit-testing and
 * directional navigation. Each key carries its own handler: character keys append text, and the OK
 * key closes the window only once the text reaches minimumLength.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lunar.Graphics;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.Utils;

namespace Lunar.UI
{
  public class UIKeyboard: UIWindow
  {
    /// <summary>
    /// Character columns per row; character keys wrap to the next row after this many.
    /// </summary>
    public const int KeysPerRow = 7;
    private TextRenderer _content;
    
    public string Content {
      get {
        // Reads the text renderer directly, so it is valid only after Initialize has created
        // _content.
        return _content.Content;
      }
      set {
      if (_content != null && value != null && _content.Content == value) {
        return;
      }
        _content.Content = value;
      }
    }
    
    /// <summary>
    /// The OK key refuses text shorter than this.
    /// </summary>
    public int minimumLength = 3;
    /// <summary>
    /// Empty key columns on each side, and key rows above and below, measured in keys.
    /// </summary>
    public int horizontalMargin = 1;
    public int verticalMargin = 1;
    
    private List<UIKeyboardButton> _buttons;
    private UIKeyboardButton _currentButton;
    private List<UIKeyboardButton> _latinSet;
    private List<UIKeyboardButton> _cyrillicSet;
    private SpriteObject _keySprite;
    private SpriteLayer _keyLayer;
    private TextRenderer _title;
    private bool _capsON;
    private bool _autocaps;
    private bool _hasAlternateSet;
    private UIKeyboardButton _backKey;
    protected SpriteObject _textSprite;
    protected SpriteLayer _textLayer;
    private SpriteObject _buttonSprite;
    private SpriteLayer _buttonLayer;
    private UIWidget prevFocus;
    private TweenCallback _onFinish;
    private int _buttonWidth;
    private int _buttonHeight;
    private bool _isModal = false;

    public override bool isInteractable() {
      return true;
    }
    
    protected override void Render(RenderAttributes attributes) {
      // Takes focus on every frame while shown, so navigation input keeps reaching the keyboard.
      canvas.SetFocus(this);
      
      base.Render(attributes);
      
      int x1, y1;
      int x2, y2;
      GetRect(out x1, out y1, out x2, out y2);

      SpriteColorScheme color = GetColor(WidgetColorKind.Main);
      SpriteColorScheme foreColor = GetColor(WidgetColorKind.Text);
      
      int titleSpacing = 16;
      
      // _buttons and _title are created in Show, so rendering relies on Show having run.
      foreach (UIKeyboardButton button in _buttons) {
        SpriteTile tile = _keyLayer.FindTile(0);
        SpriteFrame frame = tile.FindFrame(0);
        SpritePiece piece = SpritePiece.Allocate();
        piece.SetFrame(frame);
  
        // Columns run right and rows run down from the top edge: with 16-pixel keys, cell (2, 3)
        // sits at x1 + 32, y2 - 48. The positions are stored on the button for OnInteract,
        // GetFocusPosition and navigation.
        button.screenX = x1 + (button.x * _buttonWidth);
        button.screenY = y2 - (button.y * _buttonHeight);

        FormatPiece(button.screenX, button.screenY, piece, attributes, color);
        // Key backs are drawn one layer above the window, and glyphs one layer above the backs.
        piece.orderLayer += 1.0f;
        canvas.Add(piece);

        // The glyph follows the caps state; a key whose character the font lacks shows only its
        // back.
        if (_capsON)
          tile = button.upperTile;
        else
          tile = button.lowerTile;
        
        if (tile == null) {
          continue;
        }
        
       // Character keys raise their glyph by a quarter of the key height; control keys, whose
       // value is null, do not.
       int yOffset = button.value != null ? _buttonHeight / 4 : 0;

        frame = tile.FindFrame(0);
        piece = SpritePiece.Allocate();
        piece.SetFrame(frame);
        // Centers the glyph: a 16-pixel key with an 8-pixel advance gets a 4-pixel indent.
        FormatPiece(button.screenX + (_buttonWidth - tile.AdvanceX) / 2, button.screenY + yOffset, piece, attributes, foreColor);
        piece.orderLayer += 2.0f;
        canvas.Add(piece);
      }

      _title.Font = "small";
      _title.Outline = true;
      _title.TextColor = GetColor(WidgetColorKind.Text);
      // The title fills the top 16-pixel band, and the typed text fills the band just below it.
      _title.SetRect(x1, y2 - titleSpacing, x2, y2, false);
      _title.Render(canvas, attributes, WidgetHorizontalAlign.Center, WidgetVerticalAlign.Top);

      _content.TextColor = GetColor(WidgetColorKind.Text);
      _content.Outline = true;
      _content.VerticalOffset = -4;
      _content.SetRect(x1, y2 - titleSpacing * 2, x2, y2 - titleSpacing, false);
      _content.Render(canvas, attributes, WidgetHorizontalAlign.Center, WidgetVerticalAlign.Top);
    }
    
    protected bool SupportsChar(char c) {
      // A character counts as supported when the "normal" font layer has a tile for its lower-case
      // code.
      SpriteTile tile = _textLayer.FindTile((int)char.ToLower(c));
      return tile != null;
    }
    
    protected override void Initialize() {
      base.Initialize();
      
      _content = new TextRenderer(playerInstance);

      SpriteBank bank = SpriteBank.Instance;
      _textSprite = bank.FindSprite("font");
      _textLayer = _textSprite.FindLayer("normal");
      _buttonSprite = bank.FindSprite("button");
      _buttonLayer = _textSprite.FindLayer("base");
      _keySprite = bank.FindSprite("keyboard");
      if (_keySprite != null) {
        _keyLayer = _keySprite.FindLayer("base");
        if (_keyLayer != null) {
          SpriteTile tile = _keyLayer.FindTile(0);
          // Tile 0 of the keyboard layer sets the grid cell size used for layout, hit tests and
          // window size.
          _buttonWidth = tile.Width;
          _buttonHeight = tile.Height;
        }
      } else {
        // Without the keyboard sprite, the key size stays zero and no sprites are cached.
        Debug.LogError("Could not find keyboard sprite");
        return;
      }

      _keySprite.Cache();
      _textSprite.Cache();
    }

    private void RebuildKeys(UIKeyboardSet keySets) {
      // Window width in 16-pixel tiles covers one row of keys plus both margins: 16-pixel keys
      // with a margin of 1 give 16 * 9 / 16 = 9.
      int width = _buttonWidth * (KeysPerRow + (horizontalMargin * 2)) / 16;
      tilesX = width;
      
      List<char> symbols = new List<char>() {' ', '_', '.', '!', '?', '(', ')', '@'};
      // Both sets are rebuilt on each Show from the same symbols and key-set flags, so the flags
      // may differ between calls.
      _latinSet = CreateLatinSet(symbols, keySets);
      _cyrillicSet = CreateCyrillicSet(symbols, keySets);

      _buttons = _latinSet;
    }
    
  public void Show(string initialValue, string title, TweenCallback onFinish, UIKeyboardSet keySets = UIKeyboardSet.Letters | UIKeyboardSet.Symbols | UIKeyboardSet.Numbers, bool showModal = true) {
      
      Prepare();
      ResetPosition();
      RebuildKeys(keySets);

      _onFinish = onFinish;
      // Remembered so Close can give focus back.
      prevFocus = canvas.Focus;
      
      // Null or empty input starts from an empty string.
      Content = (String.IsNullOrEmpty(initialValue)) ? String.Empty : initialValue;
      
      HasBevel = false;
      HorizontalAlign = WidgetHorizontalAlign.Center;
      VerticalAlign = WidgetVerticalAlign.Center;
      Hidden = false;
      _isModal = showModal;
      if (_isModal) {
        canvas.SetModal(this);
      }
      _buttons = _latinSet;
      _currentButton = _buttons[0];

      _title = new TextRenderer(playerInstance);
      _title.Content = title;
      // Caps starts on, and autocaps turns it off after the first typed character, so the text
      // starts capitalised.
      _autocaps = true;
      _capsON = true;

      // Height follows the row count of the Latin set just chosen.
      Resize();
    }

    public void Close() {
      // Closing does not call the finish callback; the OK key calls it after closing.
      Hidden = true;
      if (_isModal) {
        canvas.SetModal(null);
      }
      canvas.SetFocus(prevFocus);
    }

    public void ResetPosition() {
      HorizontalAlign = WidgetHorizontalAlign.Center;
      PositionX = 0;
      VerticalAlign = WidgetVerticalAlign.Center;
      PositionY = 0;
    }

    public override bool OnInteract(int touchX, int touchY) {
      foreach (UIKeyboardButton button in _buttons) {
        int x1 = button.screenX;
        int y1 = button.screenY;
        int x2 = x1 + _buttonWidth;
        int y2 = y1 + _buttonHeight;

        // Each key covers [screenX, screenX + width) by [screenY, screenY + height), using the
        // positions stored by the last Render. The first key hit becomes the current key before
        // its handler runs.
        if (touchX < x1 || touchY < y1 || touchX >= x2 || touchY >= y2)
          continue;

        _currentButton = button;
        button.handler();
        return true;
      }
      // Touches outside every key are not consumed.
      return false;
    }
    
    public override bool OnInput(InputButtonKind buttonKind) {

      // Cancel deletes a character, primary runs the current key as if tapped, and secondary flips
      // caps without ending autocaps, unlike the caps key.
      if (buttonKind == InputButtonKind.Cancel) {
        DoBackspace();
        return true;
      }
      if (buttonKind == InputButtonKind.PrimaryAction) {
        _currentButton.handler();
        return true;
      }
      if (buttonKind == InputButtonKind.SecondaryAction) {
        _capsON = !_capsON;
        return true;
      }

      // The set switch is offered only when the font supports the alternate set.
      if(_hasAlternateSet && buttonKind == InputButtonKind.TertiaryAction){
        ToggleSet();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Toggles the char set between Latin and Cyrillic, if possible.
    /// </summary>
    private void ToggleSet(){
      if(_buttons == _latinSet){
        _buttons = _cyrillicSet;
      } else {
        _buttons = _latinSet;
      }
      Resize();
      // Selection returns to the first key because the old key belongs to the other list.
      _currentButton = _buttons[0];
    }

    /// <summary>
    /// Resizes vertically based on CharSets.
    /// </summary>
    private void Resize() {

      int lastRow = 0;

      foreach (UIKeyboardButton button in _buttons) {
        lastRow = Math.Max(lastRow, button.y);
      }
      
      // Height in 16-pixel tiles counts up to the last key row plus the margin rows: the full
      // Latin set ends on row 9, so 16-pixel keys with a margin of 1 give 11 tiles.
      tilesY = _buttonHeight * (lastRow + (verticalMargin * 2)) / 16;
    }

    private void DoBackspace() {
      if (Content.Length <= 0)
        return;

      Content = Content.Remove(Content.Length - 1);
      canvas.PlaySFX("gui_delete");

      // Deleting back to empty re-arms caps and autocaps, so the next character is capitalised
      // again.
      if (Content.Length <= 0) {
        _autocaps = true;
        _capsON = true;
      }
    }

    public override void GetFocusPosition(out int x, out int y) {
      if (_currentButton == null) {
        base.GetFocusPosition(out x, out y);
        return;
      }

      x = _currentButton.screenX;
      // Offsets the cursor point by -4 on y from the key's stored screenY; with no current key,
      // the window's own focus point is used.
      y = _currentButton.screenY - 4;
    }

    public override void NavigateRight() {
      UIKeyboardButton nearest = null;
      
      // Moves to the closest key to the right in the same grid row; at the end of the row nothing
      // changes and no sound plays.
      foreach (UIKeyboardButton button in _buttons) {
        if (button.screenX <= _currentButton.screenX)
          continue;
        if (button.y != _currentButton.y)
          continue;
        
        if (nearest == null || button.screenX < nearest.screenX) {
          nearest = button;
        }
      }
      
      if (nearest != null) {
        _currentButton = nearest;
        canvas.PlaySFX("gui_cursor");
      }
    }
    
    public override void NavigateLeft() {
      UIKeyboardButton nearest = null;
      
      // Mirror of NavigateRight: picks the closest key to the left in the same row.
      foreach (UIKeyboardButton button in _buttons) {
        if (button.screenX >= _currentButton.screenX)
          continue;
        if (button.y != _currentButton.y)
          continue;

        if (nearest == null || button.screenX > nearest.screenX) {
          nearest = button;
        }
      }
      
      if (nearest != null) {
        _currentButton = nearest;
        canvas.PlaySFX("gui_cursor");
      }
    }
    
    public override void NavigateDown() {
      UIKeyboardButton nearest = null;
      
      // Lower rows have a smaller screenY, so down picks the key in the same grid column with the
      // largest screenY below the current one.
      foreach (UIKeyboardButton button in _buttons) {
        if (button.screenY >= _currentButton.screenY)
          continue;
        if (button.x != _currentButton.x)
          continue;

        if (nearest == null || button.screenY > nearest.screenY) {
          nearest = button;
        }
      }
      
      if (nearest != null) {
        _currentButton = nearest;
        canvas.PlaySFX("gui_cursor");
      }
    }
    
    public override void NavigateUp() {
      UIKeyboardButton nearest = null;
      
      // Up picks the key in the same column with the smallest screenY above the current one; there
      // is no wrap-around.
      foreach (UIKeyboardButton button in _buttons) {
        if (button.screenY <= _currentButton.screenY)
          continue;
        if (button.x != _currentButton.x)
          continue;

        if (nearest == null || button.screenY < nearest.screenY) {
          nearest = button;
        }
      }
      
      if (nearest != null) {
        _currentButton = nearest;
        canvas.PlaySFX("gui_cursor");
      }
    }
    
    private UIKeyboardButton AddKey(List<UIKeyboardButton> target, int x, int y, char value, TweenCallback handler) {
      // Lower- and upper-case glyph tiles are looked up in the font by character code; either may
      // be null, and Render then skips the glyph.
      SpriteTile tile = _textLayer.FindTile((int)char.ToLower(value));
      SpriteTile upperTile = _textLayer.FindTile((int)char.ToUpper(value));

      UIKeyboardButton result = new UIKeyboardButton(x, y, value.ToString(), tile, upperTile, handler);
      target.Add(result);
      return result;
    }
    
    private UIKeyboardButton AddKey(List<UIKeyboardButton> target, int x, int y, SpriteObject sprite, string layerName,  TweenCallback handler) {
      SpriteLayer layer = sprite.FindLayer(layerName);
      SpriteTile tile = layer.FindTile(0);

      // A null value marks a control key, which uses the same tile in both caps states.
      UIKeyboardButton result = new UIKeyboardButton(x, y, null, tile, tile, handler);
      target.Add(result);
      return result;
    }
    
    private void CreateControlKeys(List<UIKeyboardButton> target, bool isLatin, ref int px, ref int py) {
      SpriteObject keyboardKeys = FindSprite("keyboard");

      // Control keys fill one row leftward from column horizontalMargin + 6, and start a new row
      // when the last character already lies past column xMax - 4. With every flag set, the Latin
      // characters end at column 3 of row 9, so OK, caps, flag and backspace take columns 7, 6, 5
      // and 4 of that row.
      int xMax = horizontalMargin + 6;
      if (px > xMax - 4)
        py += 1;
      
      px = xMax;
            
      AddKey(target, px, py, keyboardKeys, "ok", () => {

        // OK needs at least minimumLength characters; on success the window closes before the
        // finish callback runs.
        if (Content != null && Content.Length >= minimumLength) {
            canvas.PlaySFX("gui_click");
            Close();
            _onFinish();          
        } else {
            canvas.PlaySFX("gui_delete");
        }

      });
      
      px -= 1;
      
      AddKey(target, px, py, keyboardKeys, "caps", () => {
        _capsON = !_capsON;
        // The caps key also ends autocaps, so the choice still holds after the next character.
        _autocaps = false;
      });
      
      px -= 1;
      
      SpriteObject flagButton = FindSprite("flags");

      // The alternate set and its flag key exist only when the font has the Cyrillic letter я. The
      // Latin set shows the "en" flag and the Cyrillic set shows "ru", and both switch sets.
      _hasAlternateSet = SupportsChar('я');
      
      if(_hasAlternateSet){
        if (isLatin) {
          AddKey(target, px, py, flagButton, "en", () => {
            ToggleSet();
          });
          
          px -= 1;

        } else {
          AddKey(target, px, py, flagButton, "ru", () => {
            ToggleSet();
          });
        
          px -= 1;
        }
      }
      _backKey = AddKey(target, px, py, keyboardKeys, "backspace", () => {
        DoBackspace();
      });
      
      px -= 1;
    }
    
    private void CreateCharList(List<UIKeyboardButton> target, List<char> chars, ref int px, ref int py) {
      int xMin = horizontalMargin;
      int xMax = horizontalMargin + KeysPerRow;
      
      foreach (char value in chars) {
        AddKey(target, px, py, value, () => {
          // The typed text comes from the current key, not the captured character. _currentButton
          // must therefore already point at the pressed key, as OnInteract and OnInput ensure.
          Content += (_capsON) ? _currentButton.value.ToUpper() : _currentButton.value.ToLower();
          canvas.PlaySFX("gui_text");
          
          // Autocaps turns caps off after the first character typed.
          if (_autocaps) {
            _capsON = false;
            _autocaps = false;
          }
        });

        px += 1;
        // After column horizontalMargin + KeysPerRow - 1, the position wraps to the first column
        // of the next row.
        if (px >= xMax) {
          px = xMin;
          py += 1;
        }
      }
    }
    
    private void CreateCharRange(List<UIKeyboardButton> target, char startChar, char endChar, ref int px, ref int py) {
      int numChars = endChar - startChar;
      List<char> chars = new List<char>(numChars);
      // Both ends are included: 'A' to 'Z' gives 26 keys, and 'А' to 'Я', a contiguous Unicode
      // range, gives 32.
      for (char c = startChar; c <= endChar; c++) {
        chars.Add(c);
      }
      CreateCharList(target, chars, ref px, ref py);
    }
    
    private List<UIKeyboardButton> CreateCharSet(char startChar, char endChar, List<char> symbols, UIKeyboardSet keySets, bool isLatin) {
      List<UIKeyboardButton> list = new List<UIKeyboardButton>();

      int px = horizontalMargin;
      // Key rows start two rows below the top margin, leaving room for the title and the typed
      // text.
      int py = verticalMargin + 2;

      // Letters are always added. Symbols and digits follow only when their flags are set, and
      // then come the control keys. With every flag set, the Cyrillic set has 50 characters and
      // ends one row lower than the Latin set, on row 10.
      CreateCharRange(list, startChar, endChar, ref px, ref py);

      if ((keySets & UIKeyboardSet.Symbols) != 0) {
        CreateCharList(list, symbols, ref px, ref py);
      }

      if ((keySets & UIKeyboardSet.Numbers) != 0) {
        CreateCharRange(list, '0', '9', ref px, ref py);
      }

      CreateControlKeys(list, isLatin, ref px, ref py);
      return list;
    }
    
    private List<UIKeyboardButton> CreateLatinSet(List<char> symbols, UIKeyboardSet keySets) {
      return CreateCharSet('A', 'Z', symbols, keySets, true);
    }
    
    private List<UIKeyboardButton> CreateCyrillicSet(List<char> symbols, UIKeyboardSet keySets) {
      return CreateCharSet('А', 'Я', symbols, keySets, false);
    }

    public override bool isSerializable() {
      return false;
    }
  }
}
