/*
 * Shows a modal text box with a row of buttons described by ModalEntry objects. Show stores the
 * text and the caller's entry list, makes the dialog the canvas modal and sizes it. Render draws
 * the window, each button and its label, and writes each button's rectangle into its entry. Taps
 * and the primary action both end in OnInput, which hides the dialog and then runs the focused
 * entry's handler, while left and right move focus between buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.Graphics;
using Lunar.Utils;

namespace Lunar.UI
{
    /// <summary>
    /// Button description; x1, x2 and y are rewritten by UIDialog.Render each frame and read for
    /// hit tests and focus placement, and label is created on first render and then reused.
    /// </summary>
    [Serializable]
    public class ModalEntry
    {
        public String text;
        public InputButtonKind kind;
        public ModelButtonClickDelegate handler;
        
        public int x1;
        public int x2;
        public int y;
        public TextRenderer label;

        public ModalEntry(String caption, InputButtonKind kind, ModelButtonClickDelegate handler=null) {
            this.text = caption;
            this.kind = kind;
            this.handler = handler;
        }
    }

    public class UIDialog : UIWindow
    {
        private TextRenderer _content;

        /// <summary>
        /// Width of each button, in 16-unit tiles.
        /// </summary>
        public const int ButtonWidth = 4;

        public String Content {
            get { return _content.Content; }
            set {
                if (_content != null && value != null && _content.Content == value) {
                    return;
                }

                _content.Content = value;
            }
        }

        /// <summary>
        /// Replaced by reference in Show, so later changes to the caller's list show up here.
        /// </summary>
        private List<ModalEntry> _entries = new List<ModalEntry>();

        public IEnumerable<ModalEntry> Entries {
            get {
                return _entries;
            }
        }

        SpriteObject _sprite;
        SpriteLayer _layer;

        protected override void Initialize() {
            _content = new TextRenderer(playerInstance);

            base.Initialize();

            _sprite = FindSprite("button", true);
            _layer = _sprite.FindLayer("base");
        }

        public override bool isInteractable() {
            return true;
        }

        /// <summary>
        /// Empty tiles before the first button, set by Show.
        /// </summary>
        int _padX;

        protected override void Render(RenderAttributes attributes) {
            base.Render(attributes);

            // Takes focus again on every render.
            canvas.SetFocus(this);
            
            int x1, y1, x2, y2;
            GetRect(out x1, out y1, out x2, out y2);

            SpriteColorScheme color = GetColor(WidgetColorKind.Main);

            // Each button starts after a one-tile gap and spans ButtonWidth tiles. With one entry
            // and _padX 3 it spans x1+64..x1+128 of a 192-wide dialog; with two entries and _padX
            // 1 they span x1+32..96 and x1+112..176 of 208.
            int TileSize = 16;
            int bx = x1 + _padX * TileSize;
            int by = y1 + TileSize;
            for (int i = 0; i < _entries.Count; i++) {
                bx += TileSize;

                ModalEntry entry = _entries[i];
                entry.x1 = bx;
                entry.y= by;
                for (int column = 0; column < ButtonWidth; column++) {
                    int slice = GetSlice3(column, 0, 3);
                    SpriteTile tile = _layer.FindTile(slice);
                    SpriteFrame frame = tile.FindFrame(0);

                    SpritePiece piece = SpritePiece.Allocate();
                    piece.SetFrame(frame);
                    FormatPiece(bx, by, piece, attributes, color);
                    canvas.Add(piece);

                    bx += TileSize;
                }
                entry.x2 = bx;

                if (entry.label == null) {
                    entry.label = new TextRenderer(playerInstance);
                }
                entry.label.Content = entry.text;
                entry.label.TextColor = GetColor(WidgetColorKind.Text);
                entry.label.SetRect(entry.x1, entry.y, entry.x2, entry.y + TileSize, false);
                entry.label.Render(canvas, attributes, WidgetHorizontalAlign.Center, WidgetVerticalAlign.Center);
            }

            _content.TextColor = GetColor(WidgetColorKind.Text);
            // Body text is laid out inset by one tile on every side.
            _content.SetRect(x1 + TileSize, y1 + TileSize, x2 - TileSize, y2 - TileSize, false);
            _content.Render(canvas, attributes, WidgetHorizontalAlign.Left, WidgetVerticalAlign.Top);
        }

        /// <summary>
        /// Sets only the width: whole tiles of text width plus pad, at least minSize. A width of
        /// 100 with pad 2 gives 6 + 2 = 8, raised to 10 if minSize is 10.
        /// </summary>
        public void ResizeToContent(int pad, int minSize) {
            int newSize = _content.TextWidth / 16 + pad;
            if (newSize < minSize) {
                newSize = minSize;
            }

            tilesX = newSize;
        }

        /// <summary>
        /// A tap focuses the hit button and reuses the primary-action path; bounds are inclusive
        /// and 16 units high.
        /// </summary>
        public override bool OnInteract(int touchX, int touchY) {
            base.OnInteract(touchX, touchY);

            for (int i = 0; i < _entries.Count; i++) {
                ModalEntry entry = _entries[i];
                if (touchX >= entry.x1 && touchX <= entry.x2 && touchY >= entry.y && touchY <= entry.y + 16) {
                    _focusIndex = i;
                    OnInput(InputButtonKind.PrimaryAction);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hides before running the handler, so a handler that calls Show again is not undone by
        /// Hide. Every other button returns false.
        /// </summary>
        public override bool OnInput(InputButtonKind buttonKind) {
            if (buttonKind == InputButtonKind.PrimaryAction) {
                canvas.PlaySFX("gui_click", true);
                Hide();
                if (_entries[_focusIndex].handler != null) {
                    _entries[_focusIndex].handler();
                }
                return true;
            }

            return false;
        }

        public void Hide() {
            Hidden = true;
            canvas.SetModal(null);
        }

        /// <summary>
        /// Prepare runs first and tilesY is fixed at 6. Only one or two entries set the width and
        /// padding; other counts keep earlier values. Focus always starts on the first button.
        /// </summary>
        public void Show(String text, List<ModalEntry> entries) {
            Prepare();

            Content = text;
            Hidden = false;
            _entries = entries;
            canvas.SetModal(this);
            
            tilesY = 6;

            switch (entries.Count) {
                case 1:
                    tilesX = 12;
                    _padX = 3;
                    break;
                case 2:
                    tilesX = 13;
                    _padX = 1;
                    break;
            }

            _focusIndex = 0;
        }

        int _focusIndex;

        /// <summary>
        /// Uses coordinates from the last Render; before any render they are zero.
        /// </summary>
        public override void GetFocusPosition(out int x, out int y) {
            x = _entries[_focusIndex].x1;
            y = _entries[_focusIndex].y;
        }

        /// <summary>
        /// Clamped to the entry range, with no wrapping.
        /// </summary>
        public override void NavigateLeft() {
            if (_focusIndex > 0) {
                _focusIndex--;
            }
        }

        public override void NavigateRight() {
            if (_focusIndex < _entries.Count-1) {
                _focusIndex++;
            }
        }

        public override bool isSerializable() {
            return false;
        }
    }
}
