/*
 * Base behaviour for one node in a tile-based UI tree, laid out in pixels that grow rightward and
 * upward on a 16-pixel tile grid. Prepare runs once to find the nearest widget ancestor and the
 * GraphicCanvas, and every other entry point calls it first. Each Render pass recomputes this
 * widget's absolute rectangle from alignment, tile position, parent margins, eased offsets and
 * parent scroll, then draws itself and recurses into its children with alpha, disabled state,
 * order layer and rotation combined on the way down. A parent updates its rectangle before its
 * children render, so children clip against, measure free space in and hit-test within the
 * parent's current frame. Property setters only raise the Changed flag, while eased values, drag
 * callbacks, focus navigation and XML saving all work from the stored rectangle.
 */
#region USINGS

using System;
using System.Collections.Generic;
using UnityEngine;

using Lunar.Core;
using Lunar.Graphics;
using static Lunar.Graphics.Palette;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.XML;

using Math = System.Math;

#endregion

// Ignore Spelling: px, py, ofsX, ofsY, tx, ty

namespace Lunar.UI
{
    /// <summary>
    /// Subclasses supply Initialize, which Prepare runs once and the SpriteName setter runs again,
    /// and the value overload of Render, which draws only this widget's own pieces; tree walking,
    /// layout, clipping and input are shared here.
    /// </summary>
    public abstract class UIWidget : MonoBehaviour
    {
        protected UIWidget()
        {
        }

        #region STATE
        /// <summary>
        /// Null until a player instance can be found through the canvas; each EaseValue reads this
        /// once, when it is first created lazily.
        /// </summary>
        public Clock              clock               => playerInstance != null ? playerInstance.clock : null;
        public PlayerState        playerState         => canvas.playerState;
        public PlayerInstance     playerInstance
        {
            get
            {
                // Resolves parent and canvas on first access, so this property works even before
                // the first Update has run.
                Prepare();

                return canvas == null ? null : canvas.playerInstance;
            }
        }
        #endregion

        #region NAVIGATION
        /// <summary>
        /// Neighbours that focus moves to through NavigateLeft/Right/Up/Down; SaveProperties stores
        /// them as dotted full paths rather than references.
        /// </summary>
        [SerializeField] private UIWidget           _targetUp;
        [SerializeField] private UIWidget           _targetDown;
        [SerializeField] private UIWidget           _targetLeft;
        [SerializeField] private UIWidget           _targetRight;

        /// <summary>
        /// Each setter returns early on an equal value, so Changed is raised only by a real change;
        /// nothing in this class clears Changed again.
        /// </summary>
        public UIWidget TargetUp    { get => _targetUp;    set { if (_targetUp    == value) return; _targetUp    = value; RequestChange(); } }
        public UIWidget TargetDown  { get => _targetDown;  set { if (_targetDown  == value) return; _targetDown  = value; RequestChange(); } }
        public UIWidget TargetLeft  { get => _targetLeft;  set { if (_targetLeft  == value) return; _targetLeft  = value; RequestChange(); } }
        public UIWidget TargetRight { get => _targetRight; set { if (_targetRight == value) return; _targetRight = value; RequestChange(); } }
        #endregion

        #region RENDERING
        /// <summary>
        /// _layer is added to the order layer passed down to children and to every piece;
        /// _positionX/_positionY are tile counts (X and Y multiply by 16) measured from the edge or
        /// centre that the alignment picks.
        /// </summary>
        [SerializeField] private int                _layer;
        [SerializeField] private Layer              _palette;
        [Range(-32, 32)]
        [SerializeField] private int                _positionX;
        [Range(-32, 32)]
        [SerializeField] private int                _positionY;

        public int                    Layer  { get => _layer;      set { if (_layer     == value) return; _layer     = value; RequestChange(); } }
        public Layer                  Palette{ get => _palette;    set { if (_palette   == value) return; _palette   = value; RequestChange(); } }
        public int                    PositionX {get => _positionX; set { if (_positionX == value) return; _positionX = value; RequestChange(); } }
        public int                    PositionY {get => _positionY; set { if (_positionY == value) return; _positionY = value; RequestChange(); } }
        #endregion

        #region SIZE & POSITION
        /// <summary>
        /// Base offsets are whole pixels added in UpdateRect; clip insets are pixels too, trimmed
        /// by UpdateClipRect with left and bottom raising x1/y1 and right and top lowering x2/y2.
        /// </summary>
        [Range(-8, 8)]
        [SerializeField] private int                _baseOffsetX;
        [Range(-8, 8)]
        [SerializeField] private int                _baseOffsetY;
        [SerializeField] private int                _clipLeft;
        [SerializeField] private int                _clipRight;
        [SerializeField] private int                _clipTop;
        [SerializeField] private int                _clipBottom;


        public int BaseOffsetX   { get => _baseOffsetX; set { if (_baseOffsetX == value) return; _baseOffsetX = value; RequestChange(); } }
        public int BaseOffsetY   { get => _baseOffsetY; set { if (_baseOffsetY == value) return; _baseOffsetY = value; RequestChange(); } }
        public int ClipLeft      { get => _clipLeft;    set { if (_clipLeft    == value) return; _clipLeft    = value; RequestChange(); } }
        public int ClipRight     { get => _clipRight;   set { if (_clipRight   == value) return; _clipRight   = value; RequestChange(); } }
        public int ClipTop       { get => _clipTop;     set { if (_clipTop     == value) return; _clipTop     = value; RequestChange(); } }
        public int ClipBottom    { get => _clipBottom;  set { if (_clipBottom  == value) return; _clipBottom  = value; RequestChange(); } }
        #endregion

        #region ALIGN & EXPAND
        /// <summary>
        /// Floating widgets ignore parent scroll in UpdateRect and are skipped by the sibling
        /// free-space searches; expand mode and margin are read only by TryExpand.
        /// </summary>
        [SerializeField] private WidgetHorizontalAlign  _horizontalAlign;
        [SerializeField] private WidgetVerticalAlign    _verticalAlign;
        [SerializeField] private bool                   _floating;
        [SerializeField] private WidgetExpandMode       _expandMode;
        [SerializeField] private int                    _expandMargin;


        public WidgetHorizontalAlign    HorizontalAlign { get => _horizontalAlign; set { if (_horizontalAlign == value) return; _horizontalAlign = value; RequestChange(); } }
        public WidgetVerticalAlign      VerticalAlign   { get => _verticalAlign;   set { if (_verticalAlign   == value) return;   _verticalAlign = value; RequestChange(); } }
        public bool                     Floating        { get => _floating;        set { if (_floating        == value) return;        _floating = value; RequestChange(); } }
        public WidgetExpandMode         ExpandMode      { get => _expandMode;      set { if (_expandMode      == value) return;      _expandMode = value; RequestChange(); } }
        public int                      ExpandMargin    { get => _expandMargin;    set { if (_expandMargin    == value) return;    _expandMargin = value; RequestChange(); } }
        #endregion

        #region MARGIN
        /// <summary>
        /// Margins are in tiles and act on this widget's children: a left-aligned child of a widget
        /// with _marginLeft 1 is pushed 16 pixels further right in GetRelativeRect.
        /// </summary>
        [SerializeField] private int                    _marginLeft;
        [SerializeField] private int                    _marginRight;
        [SerializeField] private int                    _marginTop;
        [SerializeField] private int                    _marginBottom;

        public int                      MarginLeft      { get => _marginLeft;      set { if (_marginLeft      == value) return;      _marginLeft = value; RequestChange(); } }
        public int                      MarginRight     { get => _marginRight;     set { if (_marginRight     == value) return;     _marginRight = value; RequestChange(); } }
        public int                      MarginTop       { get => _marginTop;       set { if (_marginTop       == value) return;       _marginTop = value; RequestChange(); } }
        public int                      MarginBottom    { get => _marginBottom;    set { if (_marginBottom    == value) return;    _marginBottom = value; RequestChange(); } }
        #endregion

        #region TILE CLIP & LAYOUT 
        /// <summary>
        /// With the defaults a widget spans 5x3 tiles, 80x48 pixels, and clips against its parent;
        /// _shouldClip is read from the parent when a child builds its pieces.
        /// </summary>
        [SerializeField] private WidgetClipMode         _clipMode = WidgetClipMode.Parent;
        [SerializeField] private int                    _tilesX = 5;
        [SerializeField] private int                    _tilesY = 3;
        [SerializeField] private bool                   _shouldClip = true;

        public WidgetClipMode           ClipMode        { get => _clipMode;       set { if (_clipMode       == value) return; _clipMode       = value; RequestChange(); } }
        public int                      tilesX          { get => _tilesX;         set { if (_tilesX         == value) return; _tilesX         = value; RequestChange(); } }
        public int                      tilesY          { get => _tilesY;         set { if (_tilesY         == value) return; _tilesY         = value; RequestChange(); } }
        public bool                     ShouldClip      { get => _shouldClip;     set { if (_shouldClip     == value) return; _shouldClip     = value; RequestChange(); } }
        #endregion

        #region TABS & VISIBILITY

        /// <summary>
        /// _tabIndex hides the widget when its parent UIWindow shows another tab, unless
        /// _overrideTabs is set, and limits the free-space search to siblings on the same tab;
        /// _disabled is merged into the render attributes for the whole subtree.
        /// </summary>
        [SerializeField] private int                     _tabIndex;
        [SerializeField] private bool                    _overrideTabs;
        [SerializeField] private bool                    _disabled;
        [SerializeField] private bool                    _hidden;

        public int                      TabIndex        { get => _tabIndex;       set { if (_tabIndex       == value) return;       _tabIndex = value; RequestChange(); } }
        public bool                     OverrideTabs    { get => _overrideTabs;   set { if (_overrideTabs   == value) return;   _overrideTabs = value; RequestChange(); } }
        public bool                     Disabled        { get => _disabled;       set { if (_disabled       == value) return;       _disabled = value; RequestChange(); } }
        public bool                     Hidden          { get => _hidden;         set { if (_hidden         == value) return;         _hidden = value; RequestChange(); } }

        #endregion

        #region WIDGET SPRITE & COLORS
        /// <summary>
        /// Each override flag chooses between this widget's own value and the fallback, the default
        /// sprite name in FindSprite or the canvas skin in GetColor; SaveProperties writes a sprite
        /// name or colour node only when its flag is set.
        /// </summary>
        [SerializeField] private bool                    _overrideSprite;
        [SerializeField] private bool                    _overrideMainColor;
        [SerializeField] private bool                    _overrideTextColor;
        [SerializeField] private bool                    _overrideLinkColor;
        [SerializeField] private string                  _spriteName = string.Empty;
        [SerializeField] private SpriteColorScheme       _mainColor = SpriteColorScheme.Default;
        [SerializeField] private SpriteColorScheme       _textColor = SpriteColorScheme.Colorize(Hue.Gray, 99);
        [SerializeField] private SpriteColorScheme       _linkColor = SpriteColorScheme.Colorize(Hue.Cyan, 0);

        public bool                     OverrideSprite      { get => _overrideSprite;    set { if (_overrideSprite    == value) return;    _overrideSprite = value; RequestChange(); } }
        public string                   SpriteName
        {
            get => _spriteName;
            set
            {
                // Only two equal non-null names return early; if either side is null the
                // assignment goes through, so setting null twice still reruns Initialize.
                if (_spriteName != null && value != null && _spriteName.Equals(value))
                    return;

                _spriteName = value;

                // Initialize runs before the change flag so the subclass can rebuild
                // sprite-dependent state for the new name.
                Initialize();
                RequestChange();
            }
        }

        public bool                     OverrideMainColor   { get => _overrideMainColor;   set { if (_overrideMainColor   == value) return;   _overrideMainColor = value; RequestChange(); } }
        public SpriteColorScheme        MainColor           
        {
            get => _mainColor;
            set 
            { 
                // Colour schemes are compared with Equals, so an equal scheme in a different
                // instance does not raise Changed.
                if (_mainColor.Equals (value)) 
                    return; 

                _mainColor = value; RequestChange();
            } 
        }

        public bool                     OverrideTextColor   { get => _overrideTextColor;   set { if (_overrideTextColor   == value) return;   _overrideTextColor = value; RequestChange(); } }
        public SpriteColorScheme        TextColor           
        {
            get => _textColor;         
            set 
            { 
                if (_textColor.Equals (value)) 
                    return;       

                _textColor = value; 
                RequestChange(); 
            } 
        }

        public bool                     OverrideLinkColor   { get => _overrideLinkColor;   set { if (_overrideLinkColor   == value) return;   _overrideLinkColor = value; RequestChange(); } }
        public SpriteColorScheme        LinkColor           
        {
            get => _linkColor;         
            set 
            { 
                if (_linkColor.Equals (value)) 
                    return;       

                _linkColor = value; 
                RequestChange(); 
            } 
        }
        #endregion

        #region HIERARCHY
        /// <summary>
        /// When set, FormatPiece copies it onto every piece this widget builds; FormatPiece only
        /// ever sets the piece flag and never clears it.
        /// </summary>
        [NonSerialized] public bool                 marked;

        // Here lies unity mess, because it remember serialize fields when
        // hitting play :S
        private UIWidget                            _parent;

        /// <summary>
        /// Filled by Prepare, either inherited from the parent widget or found on the nearest
        /// ancestor transform that has a GraphicCanvas.
        /// </summary>
        private GraphicCanvas _canvas;

        public UIWidget                     Parent          => _parent;
        public GraphicCanvas                canvas          => _canvas;

        /// <summary>
        /// Rebuilt from the transform's children by Prepare, FindWidget and UpdateChildren;
        /// otherwise it keeps the list from the last rebuild.
        /// </summary>
        private UIWidgetCollection                  _children = new UIWidgetCollection();

        /// <summary>
        /// OnInteract reads both flags; with these defaults a base widget is not interactable but
        /// is solid, so a touch stops here instead of passing to the parent.
        /// </summary>
        public virtual bool isInteractable() => false;

        public virtual bool isSolid()  => true;

        /// <summary>
        /// Runs every frame, but Prepare returns at once after its first successful pass.
        /// </summary>
        protected virtual void Update() => Prepare();

        #endregion


        #region TREE_SEARCH
        public T FindWidget<T> (string name, bool deepSearch= true)
        where T : UIWidget
        {
            // Refreshing first lets the search find children added to the transform since the last
            // rebuild.
            _children.UpdateList(transform);

            return _children.FindWidget<T>(name, deepSearch);
        }
        #endregion


        #region CHILDREN
        /// <summary>
        /// Recomputed on every Render call, and true until the first one; sibling space searches,
        /// navigation and Intersects read the value from the most recent render.
        /// </summary>
        public bool Visible => _visible;

        [NonSerialized]
        protected bool _visible = true;

        public IEnumerable<UIWidget>        Children            => _children.Widgets;
        /// <summary>
        /// Counts the cached collection, so children added since the last list rebuild are not
        /// included.
        /// </summary>
        public bool                         HasChildren         => _children.WidgetCount > 0;
        public void                         UpdateChildren()    => _children.UpdateList(transform);
        #endregion

        #region POSITIONING
        /// <summary>
        /// Tile position converted to pixels, for example _positionX -2 gives -32.
        /// </summary>
        public int X => _positionX * 16;
        public int Y => _positionY * 16;

        /// <summary>
        /// Virtual so subclasses can report other margins; children read these through their parent
        /// in GetRelativeRect.
        /// </summary>
        public virtual int GetMarginLeft() => _marginLeft;
        public virtual int GetMarginRight() => _marginRight;
        public virtual int GetMarginTop() => _marginTop;
        public virtual int GetMarginBottom() => _marginBottom;
        #endregion

        #region RENDERING
        [NonSerialized]
        private bool                                _initialized = false;

        protected abstract void Initialize();
        protected abstract void Render(RenderAttributes attributes);

        /// <summary>
        /// Lays out and draws this widget and then its subtree, changing the passed attributes only
        /// for the duration of the call.
        /// </summary>
        public void Render(ref RenderAttributes attributes)
        {
            Prepare();

            // Holds the caller's attributes so they can be assigned back once this subtree is
            // finished.
            RenderAttributes oldAttributes  = attributes;

            // Alphas multiply down the tree: a parent at 0.5 and this widget at 0.5 draw at 0.25,
            // and the 0 that results from any zero alpha hides the subtree.
            attributes.alpha                = attributes.alpha * Alpha;
            attributes.disabled             = attributes.disabled || _disabled;

            _visible                        = attributes.alpha > 0f && !_hidden;

            // Inside a UIWindow, a widget on a tab other than the selected one is treated as
            // invisible unless OverrideTabs is set.
            if (Parent != null && Parent is UIWindow)
            {
                UIWindow window = (UIWindow) Parent;

                if (window.SelectedTab != _tabIndex && !OverrideTabs)
                {
                    _visible        = false;
                }
            }

            if (_visible)
            {
                // TryExpand reads the rectangle UpdateRect just stored and, if it resizes the
                // widget, runs UpdateRect again so children see the final size.
                UpdateRect();

                TryExpand();

                // Transforms pivot is the center of the object.
                if (_rotation != null && _rotation.Value < 1f)
                {
                    // Angle is 4π times the rotation value and Scale is 1 minus it, floored at
                    // 0.01; at 0.5 this gives two full turns at half size, pivoting on this
                    // widget's centre.
                    attributes.rotation = Angle;
                    attributes.scale    = Scale;

                    int cx, cy;

                    GetCenter(out cx, out cy);

                    attributes.pivotX   = cx;
                    attributes.pivotY   = cy;
                }

                // If our scroll is zero, we don't need to track our children bounds.
                bool yokesChildren        = ScrollX == 0 && ScrollY == 0;

                // With no scroll, _fx1.._fy2 start as this widget's own rectangle and are widened
                // below to cover every visible child.
                if (yokesChildren)
                {
                    GetRect(out _fx1, out _fy1, out _fx2, out _fy2);
                }

                // Apply our modal filter!
                if (isModalFiltered)
                {
                    // Applied while a modal widget is active on the canvas and this widget is
                    // neither that modal nor one of its descendants.
                    attributes.FilterModal();
   
                }

                // Children receive an order layer one higher than this widget's total: at an
                // incoming 0 with Layer 2, children start from 3.
                attributes.orderLayer += Layer;
                attributes.orderLayer ++;

                // The widget draws itself after its own adjustments but before its children, so
                // every child gets the higher order layer.
                Render(attributes);

                foreach (UIWidget child in _children.Widgets)
                {
                    // Each child assigns back its own changes before returning, so every sibling
                    // starts from this widget's attributes.
                    child.Render(ref attributes);

                    if (yokesChildren && child.Visible)
                    {
                        child.GetRect(out int cx1, out int cy1, out int cx2, out int cy2);

                        // Union of bounds: a child reaching x2 = 400 past this widget's x2 = 320
                        // widens _fx2 to 400.
                        _fx1 = Math.Min(_fx1, cx1);
                        _fy1 = Math.Min(_fy1, cy1);
                        _fx2 = Math.Max(_fx2, cx2);
                        _fy2 = Math.Max(_fy2, cy2);
                    }
                }
            }
            else
            {
                // We can safely recurse the children!
                MakeChildrenInvisible();
            }

            // Hands the caller back the value it passed in, as saved at entry.
            attributes  = oldAttributes;
        }

        /// <summary>
        /// Clears Visible over the whole subtree so hidden descendants don't keep a true flag from
        /// an earlier frame, which hit tests and navigation would otherwise use.
        /// </summary>
        private void MakeChildrenInvisible()
        {
            _visible = false;

            foreach (UIWidget child in Children)
            {
                child.MakeChildrenInvisible();
            }
        }
        #endregion

        protected void AutoFocus()
        {

        }

        #region SIZE & POSITION

        /// <summary>
        /// Absolute pixel rectangle written only by UpdateRect; between updates GetRect returns the
        /// value from the last one.
        /// </summary>
        private int                                 _rx1;
        private int                                 _ry1;
        private int                                 _rx2;
        private int                                 _ry2;

        /// <summary>
        /// Set by UpdateRect when the rectangle sticks out of the clip rectangle on that axis;
        /// FormatPiece clips against the parent only when one of these is true.
        /// </summary>
        protected bool                              _overflowX;
        protected bool                              _overflowY;

        /// <summary>
        /// Bounds of this widget together with its visible children, gathered in Render only while
        /// both scroll values are zero.
        /// </summary>
        private int                                 _fx1;
        private int                                 _fy1;
        private int                                 _fx2;
        private int                                 _fy2;

        public void GetCenter(out int x, out int y)
        {
            GetRect(out int x1, out int y1, out int x2, out int y2);

            // Integer division rounds toward zero: a rectangle from 0 to 81 gives a centre x of
            // 40.
            x = (x1 + x2) / 2;
            y = (y1 + y2) / 2;
        }

        public void GetClipRect(out int x1, out int y1, out int x2, out int y2)
        {
            // In Parent mode the clip area is the parent's rectangle less the parent's insets;
            // without a parent it is the whole canvas target size.
            if (ClipMode == WidgetClipMode.Parent)
            {
                GetParentRect(out x1, out y1, out x2, out y2);

                if (Parent != null)
                    Parent.UpdateClipRect(ref x1, ref y1, ref x2, ref y2);
            }
            else
            { 
                // Any other mode uses this widget's own rectangle less its own insets.
                GetRect(out x1, out y1, out x2, out y2);
                UpdateClipRect(ref x1, ref y1, ref x2, ref y2);
            }
        }

        /// <summary>
        /// Virtual so subclasses can shrink the clip area further; with rectangle 0..160 by 0..96
        /// and every inset 8, the result is 8..152 by 8..88.
        /// </summary>
        protected virtual void UpdateClipRect(ref int x1, ref int y1, ref int x2, ref int y2)
        {
            x1  = x1 + _clipLeft;
            y1  = y1 + _clipBottom;
            x2  = x2 - _clipRight;
            y2  = y2 - _clipTop;
        }

        /// <summary>
        /// Reads the parent's stored rectangle as it stood after its last UpdateRect; a root widget
        /// needs the canvas resolved by Prepare.
        /// </summary>
        public void GetParentRect(out int x1, out int y1, out int x2, out int y2)
        {
            if (Parent != null)
            {
                Parent.GetRect(out x1, out y1, out x2, out y2);
            }
            else
            { 
                x1 = 0; y1 = 0; 
                x2 = _canvas.targetWidth; 
                y2 = _canvas.targetHeight;
            }
        }

        /// <summary>
        /// Builds the pixel rectangle from alignment, tile position, size and the parent's margins,
        /// before offsets or scroll are added.
        /// </summary>
        public void GetRelativeRect(out int x1, out int y1, out int x2, out int y2)
        {
            GetParentRect(out int px1, out int py1, out int px2, out int py2);

            int width   = GetWidth();
            int height  = GetHeight();

            switch (_horizontalAlign)
            {
                default:
                    // Left and every other value fall here: in a parent spanning 0..320 with
                    // positionX 2, parent left margin 1 and 5 tiles, x1 = 0 + 32 + 16 = 48 and x2
                    // = 128.
                    x1      = px1 + X;

                    if (Parent != null) 
                        x1 += Parent.GetMarginLeft() * 16;

                    x2      = x1 + width;
                    break;

                case WidgetHorizontalAlign.Right:
                    // Right alignment measures inward from the parent's right edge: the same
                    // figures give x2 = 320 - 32 - 16 = 272 and x1 = 192.
                    x2      = px2 - X;

                    if (Parent != null) 
                        x2      -= Parent.GetMarginRight() * 16;

                    x1      = x2 - width;
                    break;

                case WidgetHorizontalAlign.Center:
                    // Centre alignment ignores parent margins and shifts the centre by positionX
                    // tiles: parent 0..320 with positionX 2 gives a centre at 192, and an 80-pixel
                    // width gives 152..232.
                    int cx  = (px2 + px1) / 2;
                    cx      += _positionX * 16;

                    int halfWidth = width / 2;

                    x1      = cx - (halfWidth) ;
                    x2      = cx + (halfWidth);

                    // For an odd width the half is rounded down, so x1 moves one pixel left to
                    // keep the full width: 81 pixels around 192 gives 151..232.
                    if (width % 2 != 0) x1--;

                    break;
            }

            switch (_verticalAlign)
            {
                default:
                    // The default vertical case anchors to the parent's bottom edge, since y grows
                    // upward; the parent's bottom margin lifts it by whole tiles.
                    y1 = py1 + Y;

                    if (Parent != null) 
                        y1 += Parent.GetMarginBottom() * 16;

                    y2 = y1 + height;
                    break;

                case WidgetVerticalAlign.Top:
                    // Top alignment counts positionY tiles down from the parent's top edge, minus
                    // the parent's top margin.
                    y2 = py2 - Y;

                    if (Parent != null) 
                        y2 -= Parent.GetMarginTop() * 16;

                    y1 = y2 - height;
                    break;

                case WidgetVerticalAlign.Center:
                    int cy = (py2 + py1) / 2;
                    cy += _positionY * 16;

                    int halfHeight = height / 2;

                    y1 = cy - (halfHeight);
                    y2 = cy + (halfHeight);

                    // Same odd-size handling as the horizontal centre case, taking the extra pixel
                    // from the bottom.
                    if (height % 2 != 0) y1--;

                    break;

            }
        }

        /// <summary>
        /// Returns the rectangle stored by the last UpdateRect without recomputing it.
        /// </summary>
        public void GetRect(out int x1, out int y1, out int x2, out int y2)
        {
            x1 = _rx1;
            y1 = _ry1;
            x2 = _rx2;
            y2 = _ry2;
        }

        #endregion

        #region ALIGN & EXPAND
        /// <summary>
        /// Turns the relative rectangle into the absolute one used for drawing, hit testing and
        /// clipping, and refreshes the overflow flags.
        /// </summary>
        protected void UpdateRect()
        {
            GetRelativeRect(out int tx1, out int ty1, out int tx2, out int ty2);

            float parentScrollX, parentScrollY;

            // Floating widgets and root widgets do not move with a parent's scroll.
            if (Parent != null && !Floating)
            {
                parentScrollX = Parent.ScrollX;
                parentScrollY = Parent.ScrollY;
            }
            else
            {
                parentScrollX  = 0;
                parentScrollY  = 0;
            }

            // OffsetX is the eased value used by drags and slides, and _baseOffsetX is a fixed
            // pixel nudge: offset 10.6 plus base 2 shifts the rectangle by 12.6.
            float tweakX    = OffsetX + _baseOffsetX;
            float tweakY    = OffsetY + _baseOffsetY;

            // The cast rounds toward zero, so 48 + 12.6 gives 60 and 48 - 12.6 gives 35.
            tx1 = (int) (tx1 + tweakX + parentScrollX);
            ty1 = (int) (ty1 + tweakY + parentScrollY);
            tx2 = (int) (tx2 + tweakX + parentScrollX);
            ty2 = (int) (ty2 + tweakY + parentScrollY);

            if (Parent != null)
            {
                // Both axes compare against the same clip rectangle; without a parent the flags
                // keep their previous values.
                GetClipRect(out int cx1, out int cy1, out int cx2, out int cy2);

                _overflowX = tx2 > cx2 || tx1 < cx1;
                _overflowY = ty2 > cy2 || ty1 < cy1;
            }

            _rx1 = tx1;
            _ry1 = ty1;
            _rx2 = tx2;
            _ry2 = ty2;
        }

        /// <summary>
        /// The base widget cannot be dragged; subclasses return true and hand back the callbacks to
        /// run while dragging and when the drag ends.
        /// </summary>
        public virtual bool TryDrag (int touchX, int touchY, out WidgetDragCallback updateCallback, out Action finishCallback)
        {
            updateCallback  = null;
            finishCallback  = null;

            return false;
        }
        #endregion

        /// <summary>
        /// Runs once per instance and returns true only on that run; later calls return false at
        /// once.
        /// </summary>
        public bool Prepare ()
        {
            if (_initialized)
                return false;

            _parent                 = null;

            Transform           parentTransform = transform.parent;

            // Climbs past ancestors that have no UIWidget, so the parent is the nearest widget
            // ancestor rather than the direct transform parent.
            while (parentTransform != null)
            {
                _parent             = parentTransform.gameObject.GetComponent<UIWidget> ();

                if (_parent != null)
                    break;

                parentTransform = parentTransform.parent;
            }

            if (_parent != null)
            {
                // The parent is prepared first so its canvas is already set when copied; this
                // recurses up to the root widget.
                _parent.Prepare();

                _canvas             = _parent._canvas;
            }
            else
            {
                // Only a root widget searches for a GraphicCanvas, again taking the nearest
                // ancestor that has one.
                parentTransform = transform.parent;

                while (parentTransform != null)
                {
                    _canvas         = parentTransform.gameObject.GetComponent<GraphicCanvas> ();

                    if (_canvas != null)
                        break;

                    parentTransform = parentTransform.parent;
                }
            }

            if (_canvas == null)
            {
                // Logs and carries on, leaving canvas null; anything later that reads canvas for
                // such a widget has none to work with.
                Debug.LogError(name + " does not belong to a canvas!");
            }

            if (_children == null)
            {
                _children = new UIWidgetCollection();
            }

            _children.UpdateList (transform);

            // Set before Initialize so any Prepare call reached from Initialize, such as through
            // playerInstance, returns at once instead of recursing.
            _initialized = true;

            Initialize ();

            return true;
        }

        #region WIDGET METRICS
        /// <summary>
        /// Size in pixels from the tile counts, 5x3 tiles giving 80x48 by default; TryExpand can
        /// rewrite the tile counts.
        /// </summary>
        public virtual int GetWidth()         => _tilesX * 16;
        public virtual int GetHeight()        => _tilesY * 16;
        public virtual int GetClientWidth()   => GetWidth();
        #endregion

        #region SPRITE PIECE RENDERING

        /// <summary>
        /// Fills a sprite piece with its draw position, current transform, order, alpha, tint and
        /// clip rectangle for this widget.
        /// </summary>
        public void FormatPiece(float x, float y, SpritePiece piece, RenderAttributes attributes, SpriteColorScheme color)
        {
            piece.offsetX                   = x;
            piece.offsetY                   = y;

            if (marked)
                piece.marked                = true;

            piece.rotation                  = attributes.rotation;
            piece.scale                     = attributes.scale;
            piece.pivotX                    = attributes.pivotX;
            piece.pivotY                    = attributes.pivotY;

            piece.orderLayer                = Layer;
            piece.paletteLayer              = Palette;
            piece.alpha                     = attributes.alpha;


            // The piece's order is this widget's Layer plus the order layer it was handed, which
            // already includes ancestors' layers.
            piece.orderLayer                += attributes.orderLayer;

            SpriteColorScheme lookup        = new SpriteColorScheme(color);

            // Brightness is the eased value cast to sbyte.
            piece.shade = Brightness;

            // Disabled comes from this widget or any ancestor, since Render ORs it down the tree.
            if (attributes.disabled) 
                piece.Tint (Hue.Gray);

            UIWidget clip                   = null;

            if (this is UISprite)
                clip = null;

            // Parent mode clips only when the parent allows clipping and this widget overflowed it
            // on some axis; Self mode always clips to its own inset rectangle.
            if (ClipMode == WidgetClipMode.Parent)
            {
                if (Parent != null && Parent.ShouldClip && (_overflowX || _overflowY))
                {
                    clip = Parent;
                }
            }
            else
            {
                if (ClipMode == WidgetClipMode.Self)
                {
                    clip = this;
                }
            }

            if (clip != null)
            {
                piece.clip                      = true;
                // The clip rectangle comes from GetClipRect, so it follows this widget's ClipMode
                // rather than the widget chosen as clip.
                GetClipRect(out piece.clip_x1, out piece.clip_y1, out piece.clip_x2, out piece.clip_y2);
            }
            else
            { 
                piece.clip                      = true;
                
                // With no clip widget the piece is still limited to the whole canvas target area.
                piece.clip_x1                   = 0;
                piece.clip_y1                   = 0;
                piece.clip_x2                   = canvas.targetWidth;
                piece.clip_y2                   = canvas.targetHeight;

            }
            piece.alphaMask                 = 47;
            piece.palette                   = lookup;
        }

        /// <summary>
        /// Resizes the widget along its expand axis to fill free space in the parent, taking the
        /// value from the matching space search below.
        /// </summary>
        protected void TryExpand()
        {
            GetParentRect(out var px1, out var py1, out var px2, out var py2);
            GetRect(out var tx1, out var ty1, out var tx2, out var ty2);

            switch (_expandMode)
            {
                case WidgetExpandMode.Horizontal:
                    switch (_horizontalAlign)
                    {
                        case WidgetHorizontalAlign.Left:
                            // A left-aligned widget grows rightward until the nearest blocking
                            // sibling or the parent's right edge.
                            _tilesX     = GetExtraSpaceOnRight(tx1, ty1, tx2, ty2);
                            break;
                        case WidgetHorizontalAlign.Right:
                            // A right-aligned widget takes its width from the leftward space
                            // search.
                            _tilesX     = GetExtraSpaceOnLeft(tx1, ty1, tx2, ty2);
                            break;
                        case WidgetHorizontalAlign.Center:
                            // Centred widgets search both ways from a zero-width line at the
                            // shifted centre, each side reduced by twice the tile position on the
                            // side it leans toward, and the two sums become the tile count.
                            int ox          = (px2 + px1) / 2;
                            ox              += _positionX * 16;

                            int dxLeft      = GetExtraSpaceOnLeft(ox, ty1, ox, ty2) 
                                - (_positionX > 0 ? _positionX * 2 : 0);
                            int dxRight     = GetExtraSpaceOnRight(ox, ty1, ox, ty2)
                                - (_positionX < 0 ? _positionX * -2: 0);

                            _tilesX         = dxLeft + dxRight;
                            break;
                    }
                    break;

                case WidgetExpandMode.Vertical:
                    switch (_verticalAlign)
                    {
                        // Vertical expansion follows the same scheme, with Bottom growing upward
                        // and Top growing downward.
                        case WidgetVerticalAlign.Bottom:
                            _tilesY         = GetExtraSpaceOnTop(tx1, ty1, tx2, ty2);
                            break;

                        case WidgetVerticalAlign.Top:
                            _tilesY         = GetExtraSpaceOnBottom(tx1, ty1, tx2, ty2);
                            break;

                        case WidgetVerticalAlign.Center:
                            int oy          = (py2 + py1) / 2;
                            oy              += _positionY * 16;

                            int dyTop       = GetExtraSpaceOnTop(tx1, oy, tx2, oy)
                                - (_positionY > 0 ? _positionY * 2 : 0);
                            int dyBottom    = GetExtraSpaceOnBottom(tx1, oy, tx2, oy)
                                - (_positionY < 0 ? _positionY * -2 : 0);

                            _tilesY         = dyTop + dyBottom;
                            break;
                    }
                    break;

                default:
                    return;
            }

            // Tile counts are written to the fields directly, so expansion does not raise Changed;
            // the rectangle is then recomputed at the new size.
            UpdateRect();
        }

        /// <summary>
        /// Returns a span in whole tiles by scanning siblings that are on the left and overlap
        /// y1..y2.
        /// </summary>
        protected int GetExtraSpaceOnLeft(int x1, int y1, int x2, int y2)
        {
            GetParentRect(out var px1, out var py1, out var px2, out var py2);

            // Root widgets compare against the canvas's top-level widgets instead of siblings.
            IEnumerable<UIWidget> widgets = Parent != null ? Parent.Children : canvas.Widgets;

            int dx_min = 0;

            foreach (UIWidget widget in widgets)
            {
                // Skips this widget, widgets on another tab, widgets hidden at their last render
                // and floating widgets.
                if (widget == this)
                    continue;

                if (widget.TabIndex != TabIndex)
                    continue;

                if (!widget.Visible)
                    continue;

                if (widget.Floating)
                    continue;

                // Siblings are prepared so they have a canvas, but their rectangles are as of
                // their last UpdateRect, which for siblings later in order is the previous frame.
                widget.Prepare();
                widget.GetRect(out var cx1, out var cy1, out var cx2, out var cy2);

                // Widgets whose right edge reaches x2 or beyond, or that lie wholly above or below
                // the y1..y2 band, do not block.
                if (cx2 >= x2)   continue;
                if (cy1 > y2)    continue;
                if (cy2 < y1)    continue;

                int dx  = x2 - cx2;

                // Takes the smallest gap, so the nearest blocking sibling sets the span.
                dx_min  = dx_min == 0 || dx < dx_min ? dx : dx_min;
            }

            // Gaps are always positive here, so zero means nothing blocked and the span reaches
            // the parent's left edge.
            if (dx_min == 0)
            {
                dx_min  = x2 - px1;
            }

            // Pixels are truncated to tiles before the margin is taken off; a gap narrower than
            // _expandMargin tiles gives zero or a negative count.
            dx_min      = dx_min / 16;
            dx_min      -= _expandMargin;

            return dx_min;
        }

        /// <summary>
        /// Mirror of the leftward search: only siblings that start right of x1 and overlap y1..y2
        /// block, and the smallest gap wins.
        /// </summary>
        protected int GetExtraSpaceOnRight(int x1, int y1, int x2, int y2)
        {
            GetParentRect(out var px1, out var py1, out var px2, out var py2);

            IEnumerable<UIWidget> widgets = Parent != null ? Parent.Children : canvas.Widgets;

            int dx_min = 0;

            foreach (UIWidget widget in widgets)
            {
                if (widget == this) 
                    continue;

                if (widget.TabIndex != TabIndex)
                    continue;

                if (!widget.Visible) 
                    continue;

                if (widget.Floating) 
                    continue;

                widget.Prepare();
                widget.GetRect(out var cx1, out var cy1, out var cx2, out var cy2);

                if (cx1 <= x1) continue;
                if (cy1 > y2) continue;
                if (cy2 < y1) continue;

                // For example, with x1 = 48 and siblings starting at 200 and 260, the gap is 152,
                // 9 tiles, or 8 with an expand margin of 1.
                int dx = cx1 - x1;

                dx_min = dx_min == 0 || dx < dx_min ? dx : dx_min;
            }

            if (dx_min == 0)
            {
                // With no blocker the span runs to the parent's right edge: parent 0..320 and x1 =
                // 48 give 272 pixels, 17 tiles.
                dx_min = px2 - x1;
            }

            dx_min = dx_min / 16;
            dx_min -= _expandMargin;

            return dx_min;
        }

        /// <summary>
        /// Vertical counterpart of the leftward search: siblings ending below y2 and overlapping
        /// x1..x2 in horizontal extent block, falling back to the parent's bottom edge.
        /// </summary>
        protected int GetExtraSpaceOnBottom(int x1, int y1, int x2, int y2)
        {
            GetParentRect(out var px1, out var py1, out var px2, out var py2);

            IEnumerable<UIWidget> widgets = Parent != null ? Parent.Children : canvas.Widgets;

            int dy_min = 0;

            foreach (UIWidget widget in widgets)
            {
                if (widget == this) continue;
                if (widget.TabIndex != TabIndex)
                    continue;
                if (!widget.Visible) continue;
                if (widget.Floating) continue;

                widget.Prepare();
                widget.GetRect(out var cx1, out var cy1, out var cx2, out var cy2);

                if (cy2 >= y2) continue;
                if (cx1 > x2) continue;
                if (cx2 < x1) continue;

                int dy = y2 - cy2;

                dy_min = dy_min == 0 || dy < dy_min ? dy : dy_min;
            }

            if (dy_min == 0)
            {
                dy_min = y2 - py1;
            }

            dy_min = dy_min / 16;
            dy_min -= _expandMargin;

            return dy_min;
        }

        /// <summary>
        /// Vertical counterpart of the rightward search: siblings starting above y1 block, falling
        /// back to the parent's top edge.
        /// </summary>
        protected int GetExtraSpaceOnTop(int x1, int y1, int x2, int y2)
        {
            GetParentRect(out var px1, out var py1, out var px2, out var py2);

            IEnumerable<UIWidget> widgets = Parent != null ? Parent.Children : canvas.Widgets;

            int dy_min = 0;

            foreach (UIWidget widget in widgets)
            {
                if (widget == this) continue;
                if (widget.TabIndex != TabIndex)
                    continue;
                if (!widget.Visible) continue;
                if (widget.Floating) continue;

                widget.Prepare();
                widget.GetRect(out var cx1, out var cy1, out var cx2, out var cy2);

                if (cy1 <= y1) continue;
                if (cx1 > x2) continue;
                if (cx2 < x1) continue;

                int dy = cy1 - y1;

                dy_min = dy_min == 0 || dy < dy_min ? dy : dy_min;
            }

            if (dy_min == 0)
            {
                dy_min = py2 - y1;
            }

            dy_min = dy_min / 16;
            dy_min -= _expandMargin;

            return dy_min;
        }
        #endregion

        #region EVENT HANDLING
        /// <summary>
        /// An entry set to null counts as absent, so SetEventCallback with null turns an event off.
        /// </summary>
        public bool                 HasEvent(WidgetEvent evt) => _eventCallbacks.ContainsKey(evt) && _eventCallbacks[evt] != null;
        public void                 EventNotify(WidgetEvent eventKind)
        {
            // A callback set to null counts as no event, as in HasEvent.
            if (HasEvent(eventKind))
            {
                _eventCallbacks[eventKind] (this);
            }
        }

        public delegate void        WidgetCallback(UIWidget widget);

        /// <summary>
        /// Holds at most one callback per event kind; setting another replaces the earlier one.
        /// </summary>
        private Dictionary<WidgetEvent, WidgetCallback> _eventCallbacks = new Dictionary<WidgetEvent, WidgetCallback>();


        public void                 SetEventCallback(WidgetEvent eventKind, WidgetCallback callback)
        {
            // Overwrites any earlier callback for this kind instead of adding to it.
            _eventCallbacks[eventKind] = callback;
        }

        /// <summary>
        /// Scroll values saved by PrepareDrag, which UpdateDragScrollCallback adds the drag
        /// distance to.
        /// </summary>
        private float                               _oldScrollX;
        private float                               _oldScrollY;


        #endregion

        #region MODAL / RENDERING
        /// <summary>
        /// Returns TRUE if we should filter out the widget's attributes
        /// because they are not the canvas modal.
        /// </summary>
        public bool isModalFiltered
        {
            get
            {
                // Nothing is filtered when the widget has no canvas yet or no modal is active.
                if (canvas == null) return false;
                if (canvas.Modal == null) return false;

                return !hasModal();
            }
        }

        /// <returns>
        /// Returns true if this widget has a modal on some children.
        /// </returns>
        protected virtual bool hasModal()
        {
            // True when this widget is the modal itself or any ancestor is, so the whole modal
            // subtree stays unfiltered.
            if (canvas.Modal == this) 
                return true;

            if (Parent != null)
                return Parent.hasModal();

            return false;
        }

        #endregion

        #region INTERACTION
        /// <summary>
        /// Hit test against the stored rectangle with inclusive edges, so a touch exactly on x2 or
        /// y2 still hits.
        /// </summary>
        public virtual bool         Intersects(int touchX, int touchY)
        {
            if (!Visible)
                return false;

            if (isModalFiltered)
                return false;

            GetRect (out int x1, out int y1, out int x2, out int y2);

            if (touchX < x1)    return false;
            if (touchX > x2)    return false;
            if (touchY < y1)    return false;
            if (touchY > y2)    return false;

            return true;
        }

        protected void UpdateDragPositionCallback(int startX, int startY, int curX, int curY)
        {
            // The offset is the total distance from the drag start, not a per-event step: start
            // 100, current 130 sets offset 30.
            int dx      = curX - startX;
            int dy      = curY - startY;

            _offsetX.SetValue(dx);
            _offsetY.SetValue(dy);
        }

        protected void UpdateDragScrollCallback(int startX, int startY, int curX, int curY)
        {
            int dx      = curX - startX;
            int dy      = curY - startY;

            // Scroll becomes the value saved at drag start plus the total distance, so PrepareDrag
            // must run when the drag begins.
            ScrollX   = dx + _oldScrollX;
            ScrollY   = dy + _oldScrollY;
        }

        /// <summary>
        /// Folds a drag offset into whole tile positions relative to the canvas and then clears the
        /// offset.
        /// </summary>
        public void FinishDragPositionCallback()
        {
            GetRect(out var x1, out var y1, out var x2, out var y2);

            int px;
            switch (_horizontalAlign)
            {
                case WidgetHorizontalAlign.Left:
                    px = x1;
                    break;

                case WidgetHorizontalAlign.Right:
                    px = x2;
                    break;

                case WidgetHorizontalAlign.Center:
                    px = (x2 + x1) / 2;
                    break;

                // Alignment values other than the three handled end the method here, leaving
                // position and offset unchanged.
                default:
                    return;
            }

            int py;
            switch (_verticalAlign)
            {
                case WidgetVerticalAlign.Bottom:
                    py = y1;
                    break;

                case WidgetVerticalAlign.Top:
                    py = y2;
                    break;

                case WidgetVerticalAlign.Center:
                    py = (y2 + y1) / 2;
                    break;

                default:
                    return;
            }

            // Truncation to tiles drops leftover pixels: a left edge at 100 pixels gives position
            // 6, and the widget snaps 4 pixels left.
            int ox  = px / 16;
            int oy  = py / 16;

            switch (_horizontalAlign)
            {
                case WidgetHorizontalAlign.Left:
                    _positionX  = ox;
                    break;
                case WidgetHorizontalAlign.Right:
                    // Right alignment counts tiles in from the canvas's right edge: width 320 and
                    // x2 = 300 give 20 - 18 = 2.
                    _positionX  = (canvas.targetWidth / 16) - ox;
                    break;

                case WidgetHorizontalAlign.Center:
                    // Centre alignment stores the tile distance of the widget's centre from the
                    // canvas centre: centre 200 in width 320 gives (200 - 160) / 16 = 2.
                    _positionX  = (px - canvas.targetWidth / 2) / 16;
                    break;
            }

            switch (_verticalAlign)
            {
                case WidgetVerticalAlign.Bottom:
                    _positionY = oy;
                    break;

                case WidgetVerticalAlign.Top:
                    _positionY = (canvas.targetHeight / 16) - oy;
                    break;

                case WidgetVerticalAlign.Center:
                    _positionY = (py - canvas.targetHeight / 2) / 16;
                    break;
            }

            // The drag offset is now part of the tile position, so leaving it in place would move
            // the widget twice.
            _offsetX.SetValue(0);
            _offsetY.SetValue(0);

        }

        public virtual bool OnInteract(int touchX, int touchY)
        {
            // We process widget interactivity here, because if we are not interactible
            // and we are in the parent box, we traverse back up the tree to our
            // parent with the same touch input.
            //
            // This is essential for things like non interactible widgets's klicking.
            // (Window -> Text) -> we must propagate the click back up to window so
            // the window gets interacted with as well.

            if (!isInteractable() && Parent != null && !isSolid())
            {
                return Parent.OnInteract(touchX, touchY);
            }

            return false;
        }

        public virtual bool OnInput(InputButtonKind buttonKind) => false;


        public void PrepareDrag()
        {
            // Snapshot needed by UpdateDragScrollCallback.
            _oldScrollX = ScrollX; 
            _oldScrollY = ScrollY; 
        }

        public UIWidget GetWidgetAt(int touchX, int touchY)
        {
            Prepare();

            // Children are tested before this widget, so a child under the touch wins over its
            // parent.
            UIWidget child = _children.FindWidget(touchX, touchY);
            if (child != null) return child;

            if (Intersects(touchX, touchY)) return this;

            return null;
        }
        #endregion

        #region STYLE COLORS AND SPRITES
        public SpriteObject FindSprite(string defaultValue, bool canOverride = true)
        {
            // The override name is used only when the caller allows it, the override flag is on
            // and the name is not empty; otherwise the default is looked up.
            string spriteName   = canOverride && _overrideSprite && !string.IsNullOrEmpty(_spriteName) ? _spriteName : defaultValue;
            SpriteObject result = SpriteBank.Instance.FindSprite(spriteName);

            if (result == null)
                return null;

            // Found sprites are cached before being returned; a missing sprite gives null.
            result.Cache ();

            return result;
        }

        public SpriteColorScheme GetColor(WidgetColorKind kind)
        {
            switch (kind)
            {
                case WidgetColorKind.Main:
                    if (_overrideMainColor)
                        return _mainColor;
                    // Without an override, colours come from the canvas skin, so changing the skin
                    // recolours every widget that doesn't override.
                    return canvas.skin.mainColor;

                case WidgetColorKind.Text:
                    if (_overrideTextColor)
                        return _textColor;
                    return canvas.skin.textColor;

                case WidgetColorKind.Link:
                    if (_overrideLinkColor)
                        return _linkColor;
                    return canvas.skin.linkColor;

                default:
                    return SpriteColorScheme.Colorize(Hue.Gray, 0);
            }
        }
        #endregion

        #region EASING & ANIMATION
        public float ScrollX        
        { 
            // Scroll values live in lazily created EaseValues; reading the property creates the
            // ease on first use.
            get => ScrollX_Ease.Value; 
            set 
            {
                // An equal value returns early, so setting the same scroll does not touch an ease
                // already running.
                if (ScrollX_Ease.Value == value) 
                    return;
                _scrollX.SetValue (value); 
            } 
        }

        public EaseValue ScrollX_Ease
        {
            get
            {
                if (_scrollX == null)
                {
                    _scrollX    = new EaseValue (clock, 0);
                }

                return _scrollX;
            }
        }

        public float ScrollY        
        { 
            get => ScrollY_Ease.Value; 
            set 
            { 
                if (ScrollY_Ease.Value == value) 
                    return; 

                _scrollY.SetValue (value); 
            } 
        }

        public EaseValue ScrollY_Ease
        {
            get
            {
                if (_scrollY == null)
                {
                    _scrollY    = new EaseValue (clock, 0);
                }

                return _scrollY;
            }
        }


        public float Alpha          
        { 
            // The alpha ease starts at 1, so a new widget is fully opaque; every other ease starts
            // at 0.
            get => Alpha_Ease.Value; 
            set 
            { 
                if (Alpha == value) 
                    return; 

                _alpha.SetValue(value); 
            } 
        }

        public EaseValue Alpha_Ease
        {
            get
            {
                if (_alpha == null)
                {
                    _alpha      = new EaseValue (clock, 1);
                }

                return _alpha;
            }
        }

        public float OffsetX        
        { 
            get => OffsetX_Ease.Value; 

            set
            {
                if (OffsetX == value)
                    return; 

                _offsetX.SetValue (value); 
            } 
        }

        public EaseValue OffsetX_Ease
        {
            get
            {
                if (_offsetX == null)
                {
                    _offsetX    = new EaseValue (clock, 0);
                }

                return _offsetX;
            }
        }

        public float OffsetY        
        { 
            get => OffsetY_Ease.Value; 
            set 
            { 
                if (OffsetY == value) 
                    return; 
                _offsetY.SetValue (value); 
            } 
        }

        public EaseValue OffsetY_Ease
        {
            get
            {
                if (_offsetY == null)
                {
                    _offsetY    = new EaseValue (clock, 0);
                }

                return _offsetY;
            }
        }

        public float Rotation 
        { 
            // Angle and Scale read _rotation directly; Render uses them only once it exists.
            get => Rotation_Ease.Value; 
            set 
            { 
                if (Rotation == value) 
                    return; 

                _rotation.SetValue(value); 
            } 
        }

        public EaseValue Rotation_Ease
        {
            get
            {
                if (_rotation == null)
                {
                    _rotation    = new EaseValue (clock, 0);
                }

                return _rotation;
            }
        }

        public sbyte Brightness     
        { 
            // The eased float is cast to sbyte for the brightness written into each piece.
            get => (sbyte)Brightness_Ease.Value; 
            set 
            { 
                if (Brightness == value) 
                    return; 
                _brightness.SetValue (value); 
            } 
        }

        public EaseValue Brightness_Ease
        {
            get
            {
                if (_brightness == null)
                {
                    _brightness    = new EaseValue (clock, 0);
                }

                return _brightness;
            }
        }

        /// <summary>
        /// Angle and Scale read _rotation directly, so they are safe only after Rotation_Ease has
        /// created it; at value 0.25 they give an angle of π and a scale of 0.75.
        /// </summary>
        protected float Angle       => (float) (4 * Math.PI) * _rotation.Value;
        protected float Scale       => Mathf.Max(0.01f, 1f - _rotation.Value);


        EaseValue                       _scrollX;
        EaseValue                       _scrollY;
        EaseValue                       _alpha;
        EaseValue                       _offsetX;
        EaseValue                       _offsetY;
        EaseValue                       _rotation;
        EaseValue                       _brightness;

        #endregion

        #region TWEENS
        /// <summary>
        /// Reports true while any of this widget's eases is active, or failing that any ancestor's,
        /// since an ancestor's animation moves its subtree too; asking creates any ease not yet
        /// made.
        /// </summary>
        public bool HasTweens()
        {
            bool alphaT = Alpha_Ease.Active;
            bool offsetXT = OffsetX_Ease.Active;
            bool offsetYT = OffsetY_Ease.Active;
            bool scrollXT = ScrollX_Ease.Active;
            bool scrollYT = ScrollY_Ease.Active;
            bool rotationT = Rotation_Ease.Active;
            bool brightnessT = Brightness_Ease.Active;

            bool activeT = alphaT || offsetXT || offsetYT || scrollXT || scrollYT || rotationT || brightnessT;

            if (!activeT && Parent != null)
            {
                return Parent.HasTweens();
            }

            return activeT;
        }
        #endregion

        #region STATE MACHINE
        /// <summary>
        /// Raised by every changing setter; nothing in this class clears it.
        /// </summary>
        public bool     Changed;

        public void     RequestChange()         => Changed = true;

        #endregion

        #region BLINKING
        /// <summary>
        /// One blink phase: fades in over 0.5 s after waiting _blinkDurationOff, then hands over to
        /// the fade-out when the tween finishes.
        /// </summary>
        private void _blinkON()
        {
            if (!_blinking) return;

            // With the defaults a cycle is a 0.5 s fade-in, 1 s shown, a 0.5 s fade-out and 2 s
            // hidden, 4 s in all.
            var tween = FadeIn(0.5f, _blinkDurationOff);
            tween.SetCallback(TweenCallbackPhase.Finish, _blinkOFF);
        }

        /// <summary>
        /// Holds full alpha for _blinkDurationOn, fades out over 0.5 s, and then starts the next
        /// fade-in.
        /// </summary>
        private void _blinkOFF()
        {
            if (!_blinking) return;

            var tween = FadeOut(0.5f, _blinkDurationOn);
            tween.SetCallback(TweenCallbackPhase.Finish, _blinkON);
        }

        /// <summary>
        /// The first fade-in runs with zero delay. _blinkDurationOff is set only afterwards, so it
        /// becomes the wait before each later fade-in.
        /// </summary>
        public void StartBlink(float durationOn = 1f, float durationOff = 2f)
        {
            // Init blink with alpha = 0
            Alpha = 0f;
            _blinkDurationOn = durationOn;


            _blinking = true;
            _blinkDurationOff = 0;
            _blinkON();
            _blinkDurationOff = durationOff;
        }

        /// <summary>
        /// The running tween still completes; the next phase then sees the flag and stops, leaving
        /// alpha where that tween ended.
        /// </summary>
        public void StopBlink()
        {
            _blinking = false;
        }

        private bool _blinking = false;
        private float _blinkDurationOn = 0;
        private float _blinkDurationOff = 0;
        #endregion

        #region FADE TWEENS
        /// <summary>
        /// Linear alpha tweens on the shared alpha ease, so a fade replaces whatever alpha tween
        /// was running.
        /// </summary>
        public EaseValue FadeOut(float duration = 0.5f, float delay = 0f)
        {
            return Alpha_Ease.Transition(0f, duration, delay, EaseMode.Single, EasingType.Linear);
        }

        public EaseValue FadeIn(float duration = 0.5f, float delay = 0f)
        {
            return Alpha_Ease.Transition(1f, duration, delay, EaseMode.Single, EasingType.Linear);
        }
        #endregion

        #region SLIDE TWEENS
        /// <summary>
        /// Jumps the offset ease to the start value, then eases to the end value with the easing
        /// type switched to InCubic.
        /// </summary>
        private EaseValue PositionSlide(EaseValue component, float startValue, float endValue, float duration = 1f, float delay = 0f)
        {
            component.SetValue(startValue);
            return component.Transition(endValue, duration, delay, EaseMode.Single, EasingType.Linear)
                .SetType(EasingType.InCubic);
        }

        public EaseValue SlideInUp(float duration = 1f, float delay = 0f)
        {
            // With y growing upward, starting at canvas height plus the widget's height puts the
            // widget above the canvas before it slides down to rest.
            return PositionSlide(OffsetY_Ease, canvas.targetHeight + GetHeight(), 0, duration, delay);
        }

        public EaseValue SlideOutUp(float duration = 1f, float delay = 0f)
        {
            return PositionSlide(OffsetY_Ease, 0, canvas.targetHeight + GetHeight(), duration, delay);
        }

        public EaseValue SlideInDown(float duration = 1f, float delay = 0f)
        {
            // Starts exactly one widget height below the resting place, not a whole canvas height
            // away as the left and right slides do.
            return PositionSlide(OffsetY_Ease, -GetHeight(), 0, duration, delay);
        }

        public EaseValue SlideOutDown(float duration = 1f, float delay = 0f)
        {
            return PositionSlide(OffsetY_Ease, 0, -GetHeight(), duration, delay);
        }

        public EaseValue SlideInRight(float duration = 1f, float delay = 0f)
        {
            // Starts one canvas width plus the widget width to the right and slides back to offset
            // 0.
            return PositionSlide(OffsetX_Ease, canvas.targetWidth + GetWidth(), 0, duration, delay);
        }

        public EaseValue SlideOutRight(float duration = 1f, float delay = 0f)
        {
            return PositionSlide(OffsetX_Ease, 0, canvas.targetWidth + GetWidth(), duration, delay);
        }

        public EaseValue SlideInLeft(float duration = 1f, float delay = 0f)
        {
            return PositionSlide(OffsetX_Ease, -(canvas.targetWidth + GetWidth()), 0, duration, delay);
        }

        public EaseValue SlideOutLeft(float duration = 1f, float delay = 0f)
        {
            return PositionSlide(OffsetX_Ease, 0, -(canvas.targetWidth + GetWidth()), duration, delay);
        }

        #endregion

        #region SLICE 3x3
        /// <summary>
        /// Maps a column to the left, middle or right piece of a three-part sprite: 0 at x1, 2 at
        /// x2, 1 between; when x1 equals x2 the x1 check wins.
        /// </summary>
        public int GetSlice3 (int curX, int x1, int x2)
        {
            int piece;

            if (curX == x1)
            {
                piece       = 0;
            }
            else if (curX == x2)
            {
                piece       = 2;
            }
            else
            {
                piece       = 1;
            }

            return piece;
        }

        /// <summary>
        /// Index into a 3x3 grid read top row first: since y1 is the bottom row it maps to 6..8, y2
        /// maps to 0..2, and the middle to 3..5; curX at x2 and curY at y1 gives 8.
        /// </summary>
        public int GetSlice9(int curX, int curY, int x1, int y1, int x2, int y2)
        {
            int piece;

            if (curY == y1)
            {
                piece       = 7;
            }
            else if (curY == y2)
            {
                piece       = 1;
            }
            else
            {
                piece       = 4;
            }

            if (curX == x1)
            {
                piece       --;
            }
            else if (curX == x2)
            {
                piece       ++;
            }

            return piece;
        }
        #endregion

        #region NAVIGATION

        /// <summary>
        /// True when at least one of the four navigation targets is set.
        /// </summary>
        public bool CanNavigate 
            => TargetDown != null ||
            TargetUp != null ||
            TargetRight != null ||
            TargetLeft != null;

        /// <summary>
        /// The focus point is the left edge at the vertical middle, so a rectangle 48..128 by
        /// 16..64 gives (48, 40).
        /// </summary>
        public virtual void GetFocusPosition(out int x, out int y)
        {
            GetRect(out int x1, out int y1, out int x2, out int y2);

            x       = x1;
            y       = (y1 + y2) / 2;
        }

        /// <summary>
        /// Follows the left chain past widgets that were invisible at their last render and focuses
        /// the first visible one, playing the cursor sound.
        /// </summary>
        public virtual void NavigateLeft()
        {
            UIWidget newFocus  = TargetLeft;
            int count       = 0;

            while (newFocus != null)
            {
                if (newFocus.Visible)
                {
                    canvas.PlaySFX("gui_cursor", true);
                    canvas.SetFocus(newFocus);
                    return;
                }

                newFocus    = newFocus.TargetLeft;

                ++count;

                // Gives up after 1000 steps, which stops a loop of targets that are all invisible.
                if (count >= 1000)
                    return;
            }
        }

        public virtual void NavigateRight()
        {
            UIWidget newFocus  = TargetRight;
            int count       = 0;

            while (newFocus != null)
            {
                if (newFocus.Visible)
                {
                    canvas.PlaySFX("gui_cursor", true);
                    canvas.SetFocus(newFocus);
                    return;
                }

                newFocus    = newFocus.TargetRight;

                ++count;

                if (count >= 1000)
                    return;
            }
        }

        /// <summary>
        /// Same walk as NavigateLeft along the up chain.
        /// </summary>
        public virtual void NavigateUp()
        {
            UIWidget newFocus  = TargetUp;
            int count       = 0;

            while (newFocus != null)
            {
                if (newFocus.Visible)
                {
                    canvas.PlaySFX("gui_cursor", true);
                    canvas.SetFocus(newFocus);
                    return;
                }

                newFocus    = newFocus.TargetUp;

                ++count;

                if (count >= 1000)
                    return;
            }

        }

        public virtual void NavigateDown()
        {
            UIWidget newFocus  = TargetDown;
            int count       = 0;

            while (newFocus != null)
            {
                if (newFocus.Visible)
                {
                    canvas.PlaySFX("gui_cursor", true);
                    canvas.SetFocus(newFocus);
                    return;
                }

                newFocus    = newFocus.TargetDown;

                ++count;

                if (count >= 1000)
                    return;
            }
        }
        #endregion

        #region XML PARSING
        /// <summary>
        /// Builds a dotted path of GameObject names from the root widget down, such as
        /// "Window.Panel.Button"; non-widget transforms in between are left out.
        /// </summary>
        public string                       GetFullPath()
        {
            string                          path = name;

            if (Parent != null)
            {
                path                        = Parent.GetFullPath () + "." + path;
            }

            return path;
        }

        /// <summary>
        /// Reads back what Save writes into this widget: its properties and its children, then
        /// the navigation targets.
        /// </summary>
        public bool Load(string canvasData)
        {
            // WidgetLoader.Read queues actions here instead of running them, and they run only
            // after Read returns, so each sees the whole tree that Read built.
            List<Action> links = new List<Action>();
            WidgetLoader.Read(this, XMLReader.ReadFromString(canvasData), links);
            links.ForEach(link => link());
            return true;
        }

        public virtual bool isSerializable() => true;

        /// <summary>
        /// Writes this widget's own settings; subclasses override it to add theirs, and Save adds
        /// the children separately.
        /// </summary>
        protected virtual void SaveProperties(XMLNode root)
        {
            root.AddValue("name",           name);
            root.AddValue("layer",          _layer);
            root.AddValue("palette",        _palette);

            root.AddValue("posx",           _positionX);
            root.AddValue("posy",           _positionY);

            // A targets node is always written, left empty when no target is set.
            XMLNode targets                 = root.AddNode(new XMLNode ("targets", string.Empty));

            if (_targetUp != null)
                targets.AddValue            ("up", _targetUp.GetFullPath ());

            if (_targetDown != null)
                targets.AddValue            ("down", _targetDown.GetFullPath ());

            if (_targetLeft != null)
                targets.AddValue            ("left", _targetLeft.GetFullPath());

            if (_targetRight != null)
                targets.AddValue            ("right", _targetRight.GetFullPath());

            root.AddValue("halign",         _horizontalAlign);
            root.AddValue("valign",         _verticalAlign);
            root.AddValue("floating",       _floating);

            root.AddValue("clipmode",       _clipMode);
            root.AddValue("shouldClip",     _shouldClip);

            root.AddValue("expandmode",     _expandMode);
            root.AddValue("expandmargin",   _expandMargin);
            root.AddValue("tilesx",         _tilesX);
            root.AddValue("tilesy",         _tilesY);

            root.AddValue("marginLeft",     _marginLeft);
            root.AddValue("marginRight",    _marginRight);
            root.AddValue("marginTop",      _marginTop);
            root.AddValue("marginBottom",   _marginBottom);

            root.AddValue("baseOffsetX",    _baseOffsetX);
            root.AddValue("baseOffsetY",    _baseOffsetY);

            root.AddValue("clipLeft",       _clipLeft);
            root.AddValue("clipRight",      _clipRight);
            root.AddValue("clipTop",        _clipTop);
            root.AddValue("clipBottom",     _clipBottom);

            root.AddValue("tabIndex",       _tabIndex);
            root.AddValue("overrideTabs",   _overrideTabs);
            root.AddValue("disabled",       _disabled);
            root.AddValue("hidden",         _hidden);

            root.AddValue("overrideSprite", _overrideSprite);

            if (_overrideSprite)
            {
                root.AddValue("spriteName", _spriteName);
            }
            
            root.AddValue("overrideMainColor", _overrideMainColor);

            if (_overrideMainColor)
            {
                root.AddNode(_mainColor.Save("mainColor"));
            }

            root.AddValue("overrideTextColor", _overrideTextColor);
            
            if (_overrideTextColor)
            {
                root.AddNode(_textColor.Save("textColor"));
            }

            root.AddValue("overrideLinkColor", _overrideLinkColor);
            
            if (_overrideLinkColor)
            {
                root.AddNode(_linkColor.Save("linkColor"));
            }
        }

        public XMLNode Save()
        {
            // The element is named after the runtime type, so each subclass saves under its own
            // class name.
            XMLNode root = new XMLNode(GetType().Name);

            SaveProperties(root);

            // Children are written recursively after this widget's properties, in child list
            // order.
            foreach (UIWidget child in Children)
            {
                XMLNode childNode = child.Save();

                root.AddNode(childNode);
            }

            return root;
        }
        #endregion

        #region CACHE
        public virtual void             Cache()
        {
            // Resolves parent and canvas before the child collection caches.
            Prepare();
            _children.Cache();
        }
        #endregion

        #region Tools
        /// <summary>
        /// Places the widget over a game entity: world coordinates become pixels relative to the
        /// camera, then a top-left tile position with a pixel remainder.
        /// </summary>
        public void FocusOnEntity(GameEntity target, float ofsX, float ofsY)
        {
            if (target == null) return;

            target.GetPosition(out float cx, out float cy);

            GameCamera cam = canvas.Camera;

            // World units are tiles, so an entity at x 10.25 with the camera at 2 lies 8.25 tiles,
            // 132 pixels, from the camera.
            cx -= cam.X;
            cy -= cam.Y;
            cx *= 16f;
            cy *= 16f;

            // Moves left by half the widget width to centre it: 132 - 40 for an 80-pixel widget
            // gives 92.
            cx -= GetWidth() / 2;
            cx += ofsX;
            cy += ofsY;

            // Flips the upward pixel y into a distance from the canvas top, matching the Top
            // alignment set below.
            cy = canvas.targetHeight - cy;

            float tileX = cx / 16f;
            float tileY = cy / 16f;

            HorizontalAlign = WidgetHorizontalAlign.Left;
            VerticalAlign = WidgetVerticalAlign.Top;

            // The whole tiles go into the positions, so tileX 5.75 gives PositionX 5; these
            // setters raise Changed.
            PositionX = Mathf.FloorToInt(tileX);
            PositionY = Mathf.FloorToInt(tileY);

            // The part of a tile left after flooring becomes a pixel offset, subtracted from 16 on
            // the vertical axis because the distance was measured from the top.
            BaseOffsetX = (int)(16f * MathUtils.Frac(tileX));
            BaseOffsetY = 16 - (int)(16f * MathUtils.Frac(tileY));
        }
        #endregion
    }
}
