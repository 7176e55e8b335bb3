/*
 * Shows a colour-swatch button that, when activated, opens as the canvas modal and lays out its
 * colour list as a grid of 16-unit cells, so the player can pick one by touch or by directional
 * navigation. Open sizes the grid and sets the starting focus cell. Render draws either the closed
 * button or the grid, and records each swatch's hit rectangle in _entries. OnInteract or OnInput
 * then map a touch or the focus cell back to a colour index, and SelectAndClose stores it,
 * restores focus through Close and passes the hue and shade to callback. Open state is never
 * stored; it is read from whether the canvas modal is this widget.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.Graphics;
using Lunar.Utils;
using Entry = Lunar.Graphics.Palette.Entry;

namespace Lunar.UI
{
    public class UIColorPicker : UIWidget
    {
        [SerializeField]
        private List<Entry> _colors = new List<Entry>();

        [SerializeField]
        private int _selectedColorIndex;

        public PickCallback callback;

        public int ColorCount {
            get { return _colors.Count; }
        }

        public int SelectedColorIndex {
            get { return _selectedColorIndex; }
            set {
                // Ignores a repeated value, a null list and out-of-range values, so RequestChange
                // fires only when the selection really moves; an index past the last colour, such
                // as an empty grid cell, leaves the selection as it was.
                if (_colors == null || _selectedColorIndex == value || value < 0 || value >= _colors.Count) {
                    return;
                }

                _selectedColorIndex = value;

                RequestChange();
            }
        }

        /// <summary>
        /// Goes through GetColor, so a stored index that is now out of range yields a default Entry
        /// instead of throwing.
        /// </summary>
        public Entry SelectedColor {
            get { return GetColor(SelectedColorIndex); }
        }

        private Hue defaultHue;
        private byte defaultShade;

        public void ClearColors() {
            _colors.Clear();

            RequestChange();
        }

        /// <summary>
        /// Duplicates are accepted, and every add calls RequestChange.
        /// </summary>
        public void AddColor(Entry color) {
            _colors.Add(color);

            RequestChange();
        }

        /// <summary>
        /// Leaves _selectedColorIndex unchanged, so SelectedColor yields a default Entry if the
        /// index now falls past the end.
        /// </summary>
        public void RemoveColor(int index) {
            _colors.RemoveAt(index);

            RequestChange();
        }

        /// <summary>
        /// Linear scan that returns the first index whose hue and shade both match, or -1; with
        /// duplicate entries the earlier one wins.
        /// </summary>
        public int SearchColor(Hue hue, byte shade) {
            for (int i = 0; i < _colors.Count; i++) {
                if (_colors[i].hue == hue) {
                    if (_colors[i].shade == shade) {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Out-of-range indices yield a default-constructed Entry instead of throwing.
        /// </summary>
        public Entry GetColor(int index) {
            if (index < 0 || index >= _colors.Count) {
                return new Entry();
            }

            return _colors[index];
        }

        /// <summary>
        /// Reads the entry, edits it and writes it back into the list, skipping RequestChange when
        /// the hue is already equal.
        /// </summary>
        public void SetColorHue(int index, Hue hue) {
            Entry entry = GetColor(index);

            if (entry.hue == hue) {
                return;
            }

            entry.hue = hue;
            _colors[index] = entry;

            RequestChange();
        }

        public void SetColorShade(int index, byte shade) {
            Entry entry = GetColor(index);

            if (entry.shade == shade) {
                return;
            }

            entry.shade = shade;
            _colors[index] = entry;

            RequestChange();
        }

        SpriteObject _paletteSprite;
        SpriteLayer _buttonLayer;
        SpriteLayer _windowLayer;

        /// <summary>
        /// Hit rectangle for one swatch, filled in screen space by Render and read by OnInteract;
        /// x2 and y2 are always x1 and y1 plus 16.
        /// </summary>
        protected struct ColorEntry
        {
            public Entry color;
            public int x1;
            public int y1;
            public int x2;
            public int y2;
        }

        /// <summary>
        /// One slot per colour, indexed like _colors; reallocated by Render whenever the colour
        /// count changes.
        /// </summary>
        ColorEntry[] _entries;
        
        /// <summary>
        /// Focus owner before Open, handed back by Close.
        /// </summary>
        UIWidget _oldFocus;

        /// <summary>
        /// Focus cell in grid coordinates; _focusY counts the same rows as Render's i, so the cell
        /// sits at the widget origin plus 16 per step.
        /// </summary>
        int _focusX;
        int _focusY;

        /// <summary>
        /// Looks up the picker sprite's layers, then seeds ten default colours only when none were
        /// serialised.
        /// </summary>
        protected override void Initialize() {
            _paletteSprite = FindSprite("color_picker", true);
            _buttonLayer = _paletteSprite.FindLayer("button");
            _windowLayer = _paletteSprite.FindLayer("base");
            
            if (_colors == null || _colors.Count == 0) {
                AddColor(new Entry(Hue.Gray, 4));
                AddColor(new Entry(Hue.Pink, 4));
                AddColor(new Entry(Hue.Purple, 4));
                AddColor(new Entry(Hue.Brown, 2));
                AddColor(new Entry(Hue.Brown, 3));
                AddColor(new Entry(Hue.Brown, 4));
                AddColor(new Entry(Hue.Purple, 5));
                AddColor(new Entry(Hue.Beige, 3));
                AddColor(new Entry(Hue.Beige, 4));
                AddColor(new Entry(Hue.Gray, 4));
            }
        }

        public override bool isInteractable() {
            return true;
        }

        protected override void Render(RenderAttributes attributes) {
            int x1, y1, x2, y2;
            GetRect(out x1, out y1, out x2, out y2);

            ClipMode = WidgetClipMode.None;

            SpriteColorScheme windowColor = GetColor(WidgetColorKind.Main);
            SpriteTile tile = null;
            SpriteFrame frame = null;

            // Closed: a single button tile 0 at the widget origin.
            if (!isOpen) {
                tile = _buttonLayer.FindTile(0);
                frame = tile.FindFrame(0);

                SpritePiece piece = SpritePiece.Allocate();
                piece.SetFrame(frame);
                FormatPiece(x1, y1, piece, attributes, windowColor);
                canvas.Add(piece);
            } else {
                if (_entries == null || _entries.Length != _colors.Count) {
                    _entries = new ColorEntry[_colors.Count];
                }

                for (int i = 0; i < tilesY; i++) {
                    for (int j = 0; j < tilesX; j++) {
                        // Row i is drawn at y1 + i*16 but holds entry row tilesY-1-i, so the first
                        // colours land in the row with the largest y. With 10 colours on a 3x4
                        // grid, row i=0 shows indices 9..11 and row i=3 shows 0..2.
                        int entryIndex = j + (tilesY - 1 - i) * tilesX;

                        // Re-read on every cell because the swatch step below overwrites
                        // windowColor's second channel.
                        windowColor = GetColor(WidgetColorKind.Main);

                        int tileIndex;

                        // Picks from a 3x3 frame set numbered row by row: 7, 1 or 4 is the middle
                        // of the first, last or other rows, and the column step moves to the left
                        // or right edge. For i=0, j=0 this gives tile 6; with tilesX 1 only the
                        // left edge is used.
                        if (i == 0) {
                            tileIndex = 7;
                        } else if (i == tilesY - 1) {
                            tileIndex = 1;
                        } else {
                            tileIndex = 4;
                        }

                        if (j == 0) {
                            tileIndex--;
                        } else if (j == tilesX - 1) {
                            tileIndex++;
                        }

                        tile = _windowLayer.FindTile(tileIndex);
                        frame = tile.FindFrame(0);
                        SpritePiece piece = SpritePiece.Allocate();
                        piece.SetFrame(frame);
                        FormatPiece(x1 + j * 16, y1 + i * 16, piece, attributes, windowColor);
                        canvas.Add(piece);

                        // Cells past the last colour get only a frame. A swatch uses button tile 2
                        // when selected and 1 otherwise, tinted through the second channel.
                        if (entryIndex < _colors.Count) {
                            Entry entry = _colors[entryIndex];
                            windowColor.secondChannel.hue = entry.hue;
                            windowColor.secondChannel.shade = Lunar.Graphics.Palette.CalculateShadeDifference(entry.shade, 4);

                            int ax1 = x1 + j * 16;
                            int ay1 = y1 + i * 16;

                            tile = _buttonLayer.FindTile(_selectedColorIndex == entryIndex ? 2 : 1);
                            frame = tile.FindFrame(0);
                            piece = SpritePiece.Allocate();
                            piece.SetFrame(frame);
                            FormatPiece(ax1, ay1, piece, attributes, windowColor);
                            canvas.Add(piece);

                            // Rectangles are recorded while rendering, so touches map to swatches
                            // only after the open grid has been rendered.
                            _entries[entryIndex].color = _colors[entryIndex];
                            _entries[entryIndex].x1 = ax1;
                            _entries[entryIndex].y1 = ay1;
                            _entries[entryIndex].x2 = ax1 + 16;
                            _entries[entryIndex].y2 = ay1 + 16;
                        }
                    }
                }
            }
        }

        private bool isOpen {
            get { return canvas.Modal == this; }
        }

        /// <summary>
        /// Base handling runs first. A touch on the closed button opens the grid; when open, the
        /// first swatch whose inclusive rectangle holds the point is picked, so a point on a shared
        /// edge goes to the lower index.
        /// </summary>
        public override bool OnInteract(int touchX, int touchY) {
            base.OnInteract(touchX, touchY);

            if (!isOpen) {
                Open();
                return true;
            }

            for (int i = 0; i < _entries.Length; i++) {
                if (touchX >= _entries[i].x1 && touchX <= _entries[i].x2 && touchY >= _entries[i].y1 && touchY <= _entries[i].y2) {
                    SelectAndClose(i);
                    return true;
                }
            }

            return false;
        }

        private void Open() {
            // Uses floor(sqrt(count)) columns and enough rows for every colour. For 10 colours: 3
            // columns, tilesY starts at 10/3 = 3, and since 9 < 10 it rises to 4.
            int columns = (int)Mathf.Floor(Mathf.Sqrt(_colors.Count));

            tilesX = columns;
            tilesY = _colors.Count / tilesX;

            while (tilesX * tilesY < _colors.Count) {
                tilesY++;
            }

            canvas.PlaySFX("gui_rollover", true);

            // Offsets the opened grid by (columns - 0.5) * 8 units, negative on X and positive on
            // Y; 3 columns give -20 and +20.
            OffsetX_Ease.SetValue(-(columns - 0.5f) * 0.5f * 16);
            OffsetY_Ease.SetValue((columns - 0.5f) * 0.5f * 16);

            // Saved before SetFocus below so Close can give focus back.
            _oldFocus = canvas.Focus;

            // Starts focus on the selected colour's cell, the inverse of Render's row mapping:
            // index 4 on a 3x4 grid gives _focusX 1 and _focusY 4-1-1 = 2.
            _focusX = SelectedColorIndex % tilesX;
            _focusY = tilesY - 1 - SelectedColorIndex / tilesX;

            canvas.SetModal(this);
            canvas.SetFocus(this);
        }

        private void Close() {
            // Returns to the one-tile closed size and zeroes the offsets directly.
            tilesX = 1;
            tilesY = 1;

            canvas.SetModal(null);
            canvas.SetFocus(_oldFocus);

            OffsetX = 0;
            OffsetY = 0;
        }

        /// <summary>
        /// Close runs before callback, so the callback sees the picker already closed and focus
        /// already restored.
        /// </summary>
        private void SelectAndClose(int index) {
            canvas.PlaySFX("gui_click", true);

            SelectedColorIndex = index;

            Close();

            if (callback != null) {
                callback(SelectedColor.hue, SelectedColor.shade);
            }
        }

        public override bool isSerializable() {
            return false;
        }

        /// <summary>
        /// When open, moves the focus point to the focus cell, 16 units per step, then lowers y by
        /// 4.
        /// </summary>
        public override void GetFocusPosition(out int x, out int y) {
            base.GetFocusPosition(out x, out y);

            if (!isOpen) {
                return;
            }

            x += _focusX * 16;
            y += _focusY * 16;

            y -= 4;
        }

        /// <summary>
        /// Closed, navigation is the base widget's; open, it moves within the grid and stops at the
        /// edges without wrapping.
        /// </summary>
        public override void NavigateLeft() {
            if (!isOpen) {
                base.NavigateLeft();
                return;
            }

            if (_focusX > 0) {
                _focusX--;
            }
        }

        public override void NavigateRight() {
            if (!isOpen) {
                base.NavigateRight();
                return;
            }

            if (_focusX < tilesX - 1) {
                _focusX++;
            }
        }

        public override void NavigateUp() {
            if (!isOpen) {
                base.NavigateUp();
                return;
            }

            // Up raises _focusY, which Render draws at a larger y.
            if (_focusY < tilesY - 1) {
                _focusY++;
            }
        }

        public override void NavigateDown() {
            if (!isOpen) {
                base.NavigateDown();
                return;
            }

            if (_focusY > 0) {
                _focusY--;
            }
        }

        public override bool OnInput(InputButtonKind buttonKind) {
            switch (buttonKind) {
                case InputButtonKind.PrimaryAction:
                    if (isOpen) {
                        // Inverse of Open's mapping: _focusX 1 and _focusY 2 on a 3x4 grid give 1
                        // + 1*3 = 4. An empty cell in the last row gives an index past the end,
                        // which keeps the old selection but still closes and calls back.
                        int entryIndex = _focusX + (tilesY - 1 - _focusY) * tilesX;

                        SelectAndClose(entryIndex);
                    } else {
                        Open();
                    }
                    return true;
                // Cancel closes without selecting or calling back, and is consumed only when open;
                // otherwise false lets the input pass on.
                case InputButtonKind.Cancel:
                    if (isOpen) {
                        canvas.PlaySFX("gui_cancel", true);

                        Close();
                        return true;
                    }
                    break;
            }

            return false;
        }
    }
}
