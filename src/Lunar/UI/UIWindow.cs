/*
 * Draws a window as a grid of 16-pixel tiles from a "window" sprite, with an optional bevel layer
 * inset by the widget margins, plus a row of tabs in an extra 16-pixel strip at the y2 edge. Tabs
 * are kept in an ordered list, and children refer to them by TabIndex, so reordering shifts those
 * indices too. Initialize looks up the sprites and layers that Render needs, and Render also
 * records each tab's rectangle, which OnInteract hit-testing and GetFocusPosition then use.
 * Changing tab saves and restores per-tab scroll positions, and activation runs a brightness tween
 * before the Interact event is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using Lunar.Sprites;
using Lunar.XML;
using Lunar.Graphics;
using static Lunar.Graphics.Palette;
using Lunar.Input;
using Lunar.Utils;

namespace Lunar.UI
{
    public class UIWindow: UIWidget
    {
        /// <summary>
        /// Order matters: a tab's position in this list is the value children store in TabIndex,
        /// and ChangeTab, Render and GetFocusPosition index it with _selectedTab.
        /// </summary>
        [SerializeField]
        private List<UITab> _tabs = new List<UITab>();
        /// <summary>
        /// Used directly as an index into _tabs whenever tabs exist, so it must stay below
        /// TabCount; RemoveTab clamps it, but the SelectedTab setter does not.
        /// </summary>
        [SerializeField]
        private int _selectedTab;
        /// <summary>
        /// Counts tile pieces per tab, not pixels; the pixel width is the sum of each piece's
        /// AdvanceX.
        /// </summary>
        [SerializeField]
        private int _tabWidth = 6;
        /// <summary>
        /// Shifts the whole tab strip, pieces and labels, along y.
        /// </summary>
        [SerializeField]
        private int _tabVerticalOffset;
        /// <summary>
        /// Shifts only the tab labels, on top of TabVerticalOffset.
        /// </summary>
        [SerializeField]
        private int _tabTextOffset;
        [SerializeField]
        private bool _hasBevel;
        /// <summary>
        /// Palette layer put on every bevel piece in Render, overriding whatever FormatPiece set.
        /// </summary>
        [SerializeField]
        private Layer _bevelPalette;
        /// <summary>
        /// These fields are not serialized. Initialize fills them, and they stay null until it runs
        /// or if the lookup fails.
        /// </summary>
        SpriteObject _windowSprite;
        SpriteLayer _windowLayer;
        SpriteLayer _bevelLayer;
        SpriteObject _tabSprite;
        SpriteLayer _tabOnLayer;
        SpriteLayer _tabOffLayer;

        public IEnumerable<UITab> Tabs { get { return _tabs; } }

        /// <summary>
        /// The new tab goes at the end, so its index is TabCount - 1. The selection does not
        /// change.
        /// </summary>
        public UITab AddTab()
        {
            UITab tab = new UITab(this);
            tab.Caption = "New tab";
            _tabs.Add(tab);
            RequestChange();

            return tab;
        }

        /// <summary>
        /// Swaps the tab at index with the one before it. Children on either tab swap TabIndex so
        /// each widget stays with its tab. The else keeps a widget just moved from index to index -
        /// 1 from being moved back in the same pass. index must be at least 1, or Insert gets -1.
        /// </summary>
        public void MoveTabUp(int index)
        {
            UITab tab = _tabs[index];
            _tabs.Remove(tab);
            _tabs.Insert(index - 1, tab);
            foreach (UIWidget widget in Children)
            {
                if (widget.TabIndex == index)
                    widget.TabIndex--;
                else
                if (widget.TabIndex == index - 1)
                    widget.TabIndex++;
            }
            RequestChange();
        }

        /// <summary>
        /// Mirror of MoveTabUp: with index 1, the tab moves to 2, widgets on 1 go to 2 and those on
        /// 2 go to 1. index must be at most TabCount - 2 for the Insert to be in range.
        /// </summary>
        public void MoveTabDown(int index)
        {
            UITab tab = _tabs[index];
            _tabs.Remove(tab);
            _tabs.Insert(index + 1, tab);
            foreach (UIWidget widget in Children)
            {
                if (widget.TabIndex == index)
                    widget.TabIndex++;
                else
                if (widget.TabIndex == index + 1)
                    widget.TabIndex--;
            }
            RequestChange();
        }

        /// <summary>
        /// Only clamps a selection that has fallen off the end. For example, with three tabs and
        /// tab 2 selected, removing any tab makes it 1; removing the last tab leaves 0.
        /// </summary>
        public void RemoveTab(UITab tab)
        {
            _tabs.Remove(tab);
            if (_selectedTab >= TabCount)
                _selectedTab = Mathf.Max(0, TabCount - 1);
            RequestChange();
        }

        public int TabCount
        {
            get
            {
                return _tabs != null ? _tabs.Count : 0;
            }
        }

        /// <summary>
        /// Like the other setters here, it calls RequestChange only when the value actually
        /// changes. It does no range check.
        /// </summary>
        public int SelectedTab
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                if (_selectedTab == value)
                    return;
                _selectedTab = value;
                RequestChange();
            }
        }

        public int TabWidth
        {
            get
            {
                return _tabWidth;
            }
            set
            {
                if (_tabWidth == value)
                    return;
                _tabWidth = value;
                RequestChange();
            }
        }

        public int TabVerticalOffset
        {
            get
            {
                return _tabVerticalOffset;
            }
            set
            {
                if (_tabVerticalOffset == value)
                    return;
                _tabVerticalOffset = value;
                RequestChange();
            }
        }

        public int TabTextOffset
        {
            get
            {
                return _tabTextOffset;
            }
            set
            {
                if (_tabTextOffset == value)
                    return;
                _tabTextOffset = value;
                RequestChange();
            }
        }

        public bool HasBevel
        {
            get
            {
                return _hasBevel;
            }
            set
            {
                if (_hasBevel == value)
                    return;
                _hasBevel = value;
                RequestChange();
            }
        }

        public Layer BevelPalette
        {
            get
            {
                return _bevelPalette;
            }
            set
            {
                if (_bevelPalette == value)
                    return;
                _bevelPalette = value;
                RequestChange();
            }
        }

        /// <summary>
        /// For example, 10 tiles across give 160 pixels.
        /// </summary>
        public override int GetWidth()
        {
            return tilesX * 16;
        }

        /// <summary>
        /// The tab strip adds one 16-pixel row, so 5 tile rows with tabs give 96 pixels.
        /// </summary>
        public override int GetHeight()
        {
            int height = tilesY * 16;

            if (TabCount > 0)
                height += 16;

            return height;
        }

        /// <summary>
        /// Adds one to the base top margin when tabs exist, matching the extra row GetHeight adds.
        /// </summary>
        public override int GetMarginTop()
        {
            int top = base.GetMarginTop();

            if (TabCount > 0)
                top++;

            return top;
        }

        /// <summary>
        /// Trims the 16-pixel tab strip off the y2 side, so clipped content stays out of the tabs.
        /// </summary>
        protected override void UpdateClipRect(ref int x1, ref int y1, ref int x2, ref int y2)
        {
            base.UpdateClipRect(ref x1, ref y1, ref x2, ref y2);

            if (TabCount > 0)
                y2 -= 16;
        }

        /// <summary>
        /// Both sprites are null-checked, since they are unset before Initialize or when not found.
        /// </summary>
        public override void Cache()
        {
            base.Cache();

            if (_windowSprite != null)
                _windowSprite.Cache();

            if (_tabSprite != null)
                _tabSprite.Cache();
        }

        protected override void Initialize()
        {
            // The window sprite comes through the widget's own FindSprite. The tab sprite below
            // comes from the global SpriteBank.
            _windowSprite = FindSprite("window", true);

            // Without a window sprite there is nothing to render from. The layers are cleared, so
            // Render draws nothing, and the tab sprite lookup below is skipped.
            if (_windowSprite == null)
            {
                _windowLayer = null;
                _bevelLayer = null;
                return;
            }

            // Either layer may be null: Render returns early without a base layer and skips the
            // bevel without a bevel layer.
            _windowLayer = _windowSprite.FindLayer("base");
            _bevelLayer = _windowSprite.FindLayer("bevel");

            _tabSprite = SpriteBank.Instance.FindSprite("tab");

            if (_tabSprite != null)
            {
                _tabOnLayer = _tabSprite.FindLayer("on");
                _tabOffLayer = _tabSprite.FindLayer("off");
            }

            // Points every stored tab back at this window as its owner.
            foreach (UITab tab in Tabs)
                tab.owner = this;
        }

        /// <summary>
        /// Draws each cell twice over: a nine-slice index over the whole grid picks the window
        /// tile, and one over the rectangle inside the margins picks the bevel tile. After the
        /// grid, the tab strip is laid out and each tab's hit rectangle and label are refreshed.
        /// </summary>
        protected override void Render(RenderAttributes attributes)
        {
            if (_windowLayer == null)
                return;

            int x1, y1, x2, y2;
            GetRect(out x1, out y1, out x2, out y2);
            SpriteColorScheme color = GetColor(WidgetColorKind.Main);

            int marginLeft = MarginLeft;
            int marginBottom = MarginBottom;
            // Right and top margins become inclusive far tile indices. For example, with tilesX 8,
            // MarginLeft 1 and MarginRight 1, the bevel covers columns 1 to 6.
            int marginRight = tilesX - 1 - MarginRight;
            int marginTop = tilesY - 1 - MarginTop;

            for (int j = 0; j < tilesY; j++)
            {
                for (int i = 0; i < tilesX; i++)
                {
                    int x = x1 + i * 16;
                    int y = y1 + j * 16;

                    SpritePiece bevelPiece = null;

                    if (HasBevel && _bevelLayer != null &&
                        i >= marginLeft && j >= marginBottom &&
                        i <= marginRight && j <= marginTop)
                    {
                        int slice = GetSlice9(i, j, marginLeft, marginBottom, marginRight, marginTop);

                        SpriteTile bevelTile = _bevelLayer.FindTile(slice);

                        if (bevelTile != null)
                        {
                            SpriteFrame bevelFrame = bevelTile.FindFrame(0);
                            bevelPiece = SpritePiece.Allocate();
                            bevelPiece.SetFrame(bevelFrame);
                        }
                    }
                    
                    {
                        // The window slice uses the full grid bounds, so only outer cells get edge
                        // and corner pieces.
                        int slice = GetSlice9(i, j, 0, 0, tilesX - 1, tilesY - 1);

                        // An opaque bevel tile replaces the window tile in that cell. A
                        // transparent one lets the window tile show beneath, because the bevel is
                        // added to the canvas afterwards.
                        if (bevelPiece == null ||
                            bevelPiece.frame.Tile.Transparent)
                        {
                            SpriteTile windowTile = _windowLayer.FindTile(slice);

                            if (windowTile != null)
                            {
                                SpriteFrame windowFrame = windowTile.FindFrame(0);
                                SpritePiece windowPiece = SpritePiece.Allocate();
                                windowPiece.SetFrame(windowFrame);
                                FormatPiece(x, y, windowPiece, attributes, color);

                                canvas.Add(windowPiece);
                            }
                        }

                        if (bevelPiece != null)
                        {
                            FormatPiece(x, y, bevelPiece, attributes, color);
                            bevelPiece.paletteLayer = BevelPalette;
                            canvas.Add(bevelPiece);
                        }
                    }
                }
            }

            if (TabCount > 0)
            {
                GetRect(out x1, out y1, out x2, out y2);

                SpriteTile tile = _tabOnLayer.FindTile(0);

                // The strip's lower edge is 16 pixels below y2, moved by TabVerticalOffset.
                int tabTop = y2 - 16 +
                    TabVerticalOffset;

                // Tabs are laid side by side from x1, each starting where the previous one ended.
                int tabCursor = x1;

                for (int t = 0; t < _tabs.Count; t++)
                {
                    int tabStart = tabCursor;

                    for (int j = 0; j < TabWidth; j++)
                    {
                        // Picks the left, middle or right piece by position. If TabWidth is 6 and
                        // each piece advances 8 pixels, a tab spans 48 pixels and the next one
                        // starts 48 pixels further on.
                        int slice = GetSlice3(j, 0, TabWidth - 1);

                        // The selected tab uses the "on" pieces and every other tab uses the "off"
                        // pieces.
                        if (t == _selectedTab)
                            tile = _tabOnLayer.FindTile(slice);
                        else
                            tile = _tabOffLayer.FindTile(slice);

                        SpriteFrame frame = tile.FindFrame(0);
                        SpritePiece piece = SpritePiece.Allocate();
                        piece.SetFrame(frame);
                        FormatPiece(tabCursor, tabTop, piece, attributes, color);

                        canvas.Add(piece);

                        tabCursor += tile.AdvanceX;
                    }

                    int tabEnd = tabCursor;

                    // Stores the tab's rectangle for OnInteract and GetFocusPosition, so both use
                    // the layout of the last render.
                    _tabs[t].SetRect(tabStart, tabTop, tabEnd, y2);

                    SpriteColorScheme textColor = GetColor(WidgetColorKind.Text);

                    // Unselected labels get the second channel's shade lowered by one. The scheme
                    // is fetched fresh for each tab.
                    if (t != _selectedTab)
                        textColor.secondChannel.shade--;

                    // Each tab creates its label once and reuses it on later renders.
                    if (_tabs[t].Label == null)
                        _tabs[t].Label = new TextRenderer(playerInstance);

                    _tabs[t].Label.Content = _tabs[t].Caption;
                    _tabs[t].Label.TextColor = textColor;
                    // Both y edges move by TabTextOffset, so the label's height stays the same.
                    _tabs[t].Label.SetRect(tabStart, tabTop + TabTextOffset, tabEnd,
                        y2 + TabTextOffset, false);
                    _tabs[t].Label.Render(canvas, attributes,
                        WidgetHorizontalAlign.Center, WidgetVerticalAlign.Center);
                }
            }
        }

        /// <summary>
        /// The scroll position must be saved before SelectedTab changes, because _selectedTab picks
        /// the tab that stores it. The target tab's saved position is then restored, so each tab
        /// keeps its own scroll.
        /// </summary>
        private void ChangeTab(int index)
        {
            /* Save current scroll pos */
            _tabs[_selectedTab].scrollX = ScrollX;
            _tabs[_selectedTab].scrollY = ScrollY;

            SelectedTab = index;

            /* Restore current scroll pos */
            ScrollX = _tabs[index].scrollX;
            ScrollY = _tabs[index].scrollY;

            canvas.Cursor.ForceAnimation();

            canvas.PlaySFX("gui_tab", true, 1f);
        }

        /// <summary>
        /// With tabs, the focus position is the selected tab's x1/y1 corner from the last render,
        /// not the widget's own position.
        /// </summary>
        public override void GetFocusPosition(out int x, out int y)
        {
            if (TabCount == 0)
            {
                base.GetFocusPosition(out x, out y);
                return;
            }

            x = _tabs[_selectedTab].x1;
            y = _tabs[_selectedTab].y1;
        }

        /// <summary>
        /// With tabs, right moves to the next tab and stops at the last, without wrapping or
        /// falling back to the base behaviour.
        /// </summary>
        public override void NavigateRight()
        {
            if (TabCount == 0)
            {
                base.NavigateRight();
                return;
            }

            if (SelectedTab < TabCount - 1)
                ChangeTab(SelectedTab + 1);
        }

        /// <summary>
        /// Stops at tab 0. As with right, the base is used only when there are no tabs.
        /// </summary>
        public override void NavigateLeft()
        {
            if (TabCount == 0)
            {
                base.NavigateLeft();
                return;
            }

            if (SelectedTab > 0)
                ChangeTab(SelectedTab - 1);
        }

        /// <summary>
        /// With tabs, down moves focus to the navigable visible child with the largest y2, the one
        /// nearest the tab strip. If no such child exists, the base behaviour applies.
        /// </summary>
        public override void NavigateDown()
        {
            if (TabCount > 0)
            {
                UIWidget closest = null;
                int maxY = 0;

                foreach (UIWidget widget in Children)
                {
                    if (!widget.CanNavigate || !widget.Visible)
                        continue;
                    int x1, y1, x2, y2;
                    widget.GetRect(out x1, out y1, out x2, out y2);

                    // The first candidate is always taken. With a strict comparison, on a tie the
                    // earlier child in Children wins: children with y2 80, 120 and 120 yield the
                    // first with 120.
                    if (closest == null || y2 > maxY)
                    {
                        closest = widget;
                        maxY = y2;
                    }
                }

                if (closest != null)
                {
                    canvas.PlaySFX("gui_cursor", true, 1f);
                    canvas.SetFocus(closest);
                    return;
                }
            }

            base.NavigateDown();
        }

        public override bool OnInteract(int touchX, int touchY)
        {
            if (TabCount > 0)
            {
                for (int i = 0; i < _tabs.Count; i++)
                {
                    // Tab hit rectangles come from the last Render, so hits only work after at
                    // least one render.
                    if (_tabs[i].Intersects(touchX, touchY))
                    {
                        ChangeTab(i);

                        // After a tab click, any focus held elsewhere moves to the window itself.
                        if (canvas.Focus != null)
                            canvas.SetFocus(this);

                        return true;
                    }
                }
            }

            // Reached only when no tab was hit. The method returns true either way.
            if (HasEvent(WidgetEvent.Interact))
                OnActivate();
            else
                base.OnInteract(touchX, touchY);

            return true;
        }

        /// <summary>
        /// The Interact event is raised from the tween's Finish callback, 0.3 seconds after the
        /// click, not at once. Brightness is reset to 0 before the transition starts.
        /// </summary>
        private void OnActivate()
        {
            canvas.PlaySFX("gui_click", true, 1f);

            float duration = 0.3f;

            Brightness = 0;
            Brightness_Ease.Transition(-2, duration, 0, EaseMode.Dual, EasingType.Linear).
                SetCallback(TweenCallbackPhase.Finish, () => EventNotify(WidgetEvent.Interact));
        }

        /// <summary>
        /// Unlike OnInteract, this calls OnActivate without checking HasEvent. Any button other
        /// than PrimaryAction returns false.
        /// </summary>
        public override bool OnInput(InputButtonKind buttonKind)
        {
            if (buttonKind != InputButtonKind.PrimaryAction)
                return false;

            OnActivate();

            return true;
        }

        /// <summary>
        /// Tabs are written as child nodes in list order, then the scalar settings as named values.
        /// </summary>
        protected override void SaveProperties(XMLNode root)
        {
            base.SaveProperties(root);

            foreach (var tab in Tabs)
                root.AddNode(tab.Save());

            root.AddValue("selectedTab", _selectedTab);
            root.AddValue("tabWidth", _tabWidth);
            root.AddValue("tabVerticalOffset", _tabVerticalOffset);
            root.AddValue("tabTextOffset", _tabTextOffset);
            root.AddValue("hasBevel", _hasBevel);
            root.AddValue("bevelPalette", _bevelPalette);
        }

        /// <summary>
        /// The window counts as interactable only when an Interact event handler is registered.
        /// </summary>
        public override bool isInteractable()
        {
            return HasEvent(WidgetEvent.Interact);
        }
    }
}
