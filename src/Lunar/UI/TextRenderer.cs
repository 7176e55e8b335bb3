/*
 * Lays out and draws a string of glyphs from the "font" sprite, with word wrapping inside a
 * rectangle and inline tags for colour, shade, waving, links, line breaks and icons. Content is
 * translated when it starts with "#", and any change to a setting marks the measured size as
 * stale; Rebuild reloads the font layer and remeasures only when that flag is set. Iterate is the
 * single layout walk: Render, which adds sprite pieces to a canvas, and GetTextSize, which
 * measures, both run it with a callback per glyph. SetRect should come before Render, and
 * DisplayIndex limits how far the walk goes, firing DisplayCallback once the end is reached.
 */
namespace Lunar.UI {
	using System;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;
	using Lunar.Core;
	using Lunar.Graphics;
	using Lunar.Input;
	using Lunar.Utils;
	using Lunar.Sprites;
	using Lunar.Localization;
	using Lunar.UI;

	public class TextRenderer {
		public delegate char CharMaskDelegate(char input);
		public delegate bool TextIterator(TextAttributeState attributes);

		private PlayerInstance _playerInstance;
		/// <summary>
		/// _content is the text as set; _value is what gets laid out, translated when _content
		/// starts with "#".
		/// </summary>
		private string _value;
		private string _content;
		private CharMaskDelegate _maskDelegate;
		private TweenCallback _displayCallback;
		private int _verticalOffset;
		private int _iconOffset;
		private int _layerOfs;
		private SpriteColorScheme _spriteColor = SpriteColorScheme.Default;
		private SpriteColorScheme _linkColor = SpriteColorScheme.Colorize(Hue.Cyan, 0);
		private SpriteColorScheme _textColor;
		public sbyte brightness = 0;
		private bool _outline;
		/// <summary>
		/// -1 shows the whole text; a value n stops layout after character index n.
		/// </summary>
		private int _displayIndex = -1;
		protected SpriteObject _textSprite = null;
		protected SpriteLayer _textLayer = null;
		private string _font = "normal";
		/// <summary>
		/// Set by every setting change and cleared by Rebuild before it remeasures.
		/// </summary>
		private bool _needsRebuild = true;

		private int _textWidth;
		private int _textHeight;
		private int _firstLineHeight;
		private int _charCount;
		private int _lineCount;
		private int _x1;
		private int _y1;
		private int _x2;
		private int _y2;
		/// <summary>
		/// Width past which a new word wraps; set by SetRect.
		/// </summary>
		private int _maxWidth;
		private bool _autoWidth;

		public TextRenderer(PlayerInstance playerInstance) {
			_playerInstance = playerInstance;
		}

		public string Value {
			get { return _value; }
		}
		public string Content {
			get { return _content; }
			set {
				if (_content != null && value != null && _content == value)
					return;
				
				_content = value;
				_needsRebuild = true;

				// Every "#" is replaced, so "#menu.title" is looked up as "system.menu.title".
				if (_content != null && _content.StartsWith("#")) {
					_value = LocalManager.Translate(_content.Replace("#", "system."));
				} else {
					_value = _content;
				}
			}
		}
		public void SetMaskFilter(CharMaskDelegate filter) {
			_maskDelegate = filter;
			_needsRebuild = true;
		}
		public TweenCallback DisplayCallback {
			get { return _displayCallback; }
			set { _displayCallback = value; }
		}
		public int DisplayIndex {
			get { return _displayIndex; }
			set {
				if (_displayIndex == value)
					return;
				
				_displayIndex = value;
				_needsRebuild = true;
			}
		}
		public int VerticalOffset {
			get { return _verticalOffset; }
			set {
				if (_verticalOffset == value)
					return;
				
				_verticalOffset = value;
				_needsRebuild = true;
			}
		}
		public int IconOffset {
			get { return _iconOffset; }
			set {
				if (_iconOffset == value)
					return;
				
				_iconOffset = value;
				_needsRebuild = true;
			}
		}
		public int LayerOffset {
			get { return _layerOfs; }
			set {
				if (_layerOfs == value)
					return;
				
				_layerOfs = value;
				_needsRebuild = true;
			}
		}
		public bool Outline {
			get { return _outline; }
			set {
				if (_outline == value)
					return;
				
				_outline = value;
				_needsRebuild = true;
			}
		}
		public SpriteColorScheme TextColor {
			get { return _textColor; }
			set {
				if (_textColor.Equals(value)) return;
				_textColor = value;
				_needsRebuild = true;
			}
		}
		public SpriteColorScheme SpriteColor {
			get { return _spriteColor; }
			set {
				if (_spriteColor.Equals(value))
					return;
				
				_spriteColor = value;
				_needsRebuild = true;
			}
		}
		public SpriteColorScheme LinkColor {
			get { return _linkColor; }
			set {
				if (_linkColor.Equals(value))
					return;
				
				_linkColor = value;
				_needsRebuild = true;
			}
		}
		public string Font {
			get { return _font; }
			set {
				if (string.IsNullOrEmpty(value)) return;
				_font = value;
				_needsRebuild = true;
			}
		}

		/// <summary>
		/// The size getters remeasure first if any setting has changed since the last measurement.
		/// </summary>
		public int TextWidth {
			get {
				Rebuild();
				return _textWidth;
			}
		}
		public int TextHeight {
			get {
				Rebuild();
				return _textHeight;
			}
		}
		public int CharCount {
			get {
				Rebuild();
				return _charCount;
			}
		}
		public int LineCount {
			get {
				Rebuild();
				return _lineCount;
			}
		}

		/// <summary>
		/// A non-positive width or autoWidth sets the wrap width to 10000, so lines wrap only past
		/// that.
		/// </summary>
		public void SetRect(int x1, int y1, int x2, int y2, bool autoWidth = false) {
			_autoWidth = autoWidth;
			_maxWidth = x2 - x1;
			if (_maxWidth <= 0 || autoWidth)
				_maxWidth = 10000;
			_x1 = x1;
			_y1 = y1;
			_x2 = x2;
			_y2 = y2;
		}

		public void Render(GraphicCanvas canvas, RenderAttributes attributes, WidgetHorizontalAlign horizontalAlign, WidgetVerticalAlign verticalAlign) {
			Rebuild();

			SpriteColorScheme outlineColor = SpriteColorScheme.Colorize(Hue.Gray, -99);

			// With autoWidth the rectangle itself is resized to the measured width around the
			// chosen edge or centre, and it keeps that size for later calls. Example: centred, x1
			// 0, x2 100 and width 40 become 30 and 70.
			if (_autoWidth) {
				switch (horizontalAlign) {
					case WidgetHorizontalAlign.Left:
						_x2 = _x1 + _textWidth;
						break;
					case WidgetHorizontalAlign.Right:
						_x1 = _x2 - _textWidth;
						break;
					case WidgetHorizontalAlign.Center:
						float centerX = (_x1 + _x2) * 0.5f;
						_x1 = (int)(centerX - _textWidth * 0.5f);
						_x2 = (int)(centerX + _textWidth * 0.5f);
						break;
				}
			}

			int startX;
			if (horizontalAlign == WidgetHorizontalAlign.Center) {
				startX = (_x1 + _x2 - TextWidth) / 2;
			} else {
				startX = _x1;
			}

			int startY;
			if (verticalAlign == WidgetVerticalAlign.Center) {
				// The first line sits its own glyph height below the top of the centred block.
				startY = (_y2 + _y1 + TextHeight) / 2 - _firstLineHeight;
			} else {
				// Otherwise the first line is placed 16 units below _y2, the same step that
				// AddLineBreak uses per line.
				startY = _y2 - 16;
			}

			Iterate(startX, startY, (textAttr) => {
				if (textAttr.tile == null) {
					return true;
				}

				int curX = textAttr.curX;
				int curY = textAttr.curY;

				SpritePiece pc;

				// Without a player instance, time stays 0, so animation frames and waving hold
				// still.
				float time = _playerInstance != null ? _playerInstance.clock.time : 0;

				int frameNum = textAttr.tile.CalculateFrameNumber(time, 2.0f, true, false);
				textAttr.frame = textAttr.tile.FindFrame(frameNum);
				if (textAttr.frame == null) {
					return true;
				}

				// Icons are raised by half their height beyond 16, plus IconOffset; text uses
				// VerticalOffset. Example: a 24-high icon with IconOffset 0 gets vOfs 4.
				int yOfs = textAttr.frame.Height - 16;
				float vOfs = textAttr.isSprite ? (_iconOffset + yOfs / 2) : _verticalOffset;

				if (textAttr.waving) {
					// Each character's phase is shifted by 0.05 times its index, so neighbouring
					// glyphs bob out of step, by up to 1.6 units.
					vOfs += 1.6f * MathUtils.Sin(8.0f * (time + textAttr.index * 0.05f));
				}

				// The outline is the same glyph moved one unit on each axis to -1, in gray with
				// shade -99, and it is added before the main glyph.
				if (_outline && !textAttr.isSprite) {
					pc = SpritePiece.Allocate();
					pc.SetFrame(textAttr.frame);

					FormatPiece(curX - 1, curY - 1 + vOfs, pc, attributes, outlineColor);
					canvas.Add(pc);
				}

				pc = SpritePiece.Allocate();
				pc.SetFrame(textAttr.frame);

				FormatPiece(curX, curY + vOfs, pc, attributes, textAttr.color);

				canvas.Add(pc);

				if (textAttr.underlined) {
					// The underline uses tile 95 of the font and is drawn at curY without the
					// vertical or wave offset.
					SpriteTile dashTile = _textLayer.FindTile(95);
					SpriteFrame frame = dashTile.FindFrame(0);

					pc = SpritePiece.Allocate();
					pc.SetFrame(frame);

					FormatPiece(curX, curY, pc, attributes, textAttr.color);
					canvas.Add(pc);
				}

				return true;
			});
		}

		/// <summary>
		/// Rebuild comes first because Cache needs _textLayer loaded.
		/// </summary>
		public void Cache() {
			Rebuild();
			_textLayer.Cache();
		}

		private bool isWordBreak(char c) {
			return c == ' ' || c == '\n';
		}

		private void Rebuild() {
			if (_textSprite == null) {
				// The font sprite is fetched once; that first fetch forces a rebuild.
				_textSprite = SpriteBank.Instance.FindSprite("font");
				_needsRebuild = true;
			}
			if (_needsRebuild) {
				// The flag is cleared before GetTextSize because that runs Iterate, which calls
				// Rebuild again; with the flag already false, the nested call returns at once
				// instead of recursing.
				_needsRebuild = false;
				_textLayer = _textSprite.FindLayer(_font);
				// A missing font is logged, and Iterate then returns early because _textLayer is
				// null.
				if (_textLayer == null) {
					Log.Write(LogKind.Error, "Could not find font: " + _font);
					return;
				}
				GetTextSize(Value, out _textWidth, out _textHeight, out _charCount, out _lineCount);
			}
		}

		protected void Iterate(int startX, int startY, TextIterator iterator) {
			Rebuild();

			String text = Value;
			if (text == null || text.Length <= 0)
				return;
			
			if (_textLayer == null)
				return;
			
			TextAttributeState attributes = new TextAttributeState();

			attributes.index = 0;
			attributes.PushColor(TextColor);
			attributes.curX = startX;
			attributes.curY = startY;
			attributes.baseX = attributes.curX;
			attributes.baseY = attributes.curY;
			attributes.lineCount = 1;

			bool wordBreak = false;
			SpriteLayer currentLayer = null;

			int i = 0;
			while (i < text.Length) {
				// With a display index set, characters after it are skipped, and this also limits
				// what GetTextSize measures.
				if (_displayIndex >= 0 && i > _displayIndex) {
					break;
				}

				char ch = text[i];
				int ord = (int)ch;
				attributes.lineBreak = false;
				attributes.isSprite = false;

				SpriteTile tile;
				SpriteFrame frame;

				// Wrapping is checked only at the first character after a space or newline, so the
				// text's first word never wraps.
				if (!wordBreak) {
					wordBreak = isWordBreak(ch);
				} else {
					// Starting a new word!
					if (!isWordBreak(ch)) {
						// Get the length of the whole word, 
						// so we can determine if we need to add a line break early.
						int j = i, wordLength = 0;
						// This scan reuses ch; after it, the loop works from ord, which still
						// holds the current character.
						for (; j < text.Length; j++) {
							ch = text[j];

							if (ch == '<') {
								// This control string isn't rendered, 
								// so don't count it in the word length.
								for (; j < text.Length; j++) {
									ch = text[j];
									if (ch == '>')
										break;
								}
								continue;
							}

							if (isWordBreak(ch))
								break;
							
							int ordW = (int)ch;

							tile = _textLayer.FindTile(ordW);
							if (tile == null)
								break;
							
							wordLength += tile.AdvanceX;
						}

						// Example: with wrap width 100, a cursor 80 past the start and a 24-wide
						// word give 104, so the word starts a new line.
						if (attributes.curX - startX + wordLength >= _maxWidth) {
							attributes.AddLineBreak(16);
						}

						wordBreak = false;
					}
				}

				tile = null;
				frame = null;

				// 0x3C is '<': the tag is parsed and i is left on its closing '>'.
				bool isStyleTag = ord == 0x3C;

				if (isStyleTag) {
					currentLayer = ReadStyleChange(text, ref i, attributes);

					tile = currentLayer != null ? currentLayer.FindTile(0) : null;
					
				}
				// An icon tag draws one glyph, tile 0 of the returned layer, and then pops the
				// colour the tag pushed; other tags draw nothing and just step past '>'.
				if (attributes.isSprite) {
					currentLayer = null;
				} else if (isStyleTag) {
					i++;
					continue;
				} else {
					// The mask sees every ordinary character, newlines included, before they are
					// handled.
					if (_maskDelegate != null) {
						ord = _maskDelegate((char)ord);
					}

					if (ord == 0xA) {
						attributes.AddLineBreak(16);
						i++;
						continue;
					}

					tile = _textLayer.FindTile(ord);
				}

				// A character with no tile or no frame 0 is skipped without advancing the cursor;
				// a false return from the callback ends the walk.
				if (tile != null) {
					frame = tile.FindFrame(0);
					if( frame != null ) {
						attributes.index = i;
						attributes.tile = tile;
						attributes.frame = frame;
						if (!iterator(attributes)) {
							break;
						}
						attributes.curX += tile.AdvanceX;
					}
				}

				if (attributes.isSprite) {
					attributes.PopColor();
				}

				i++;
			}

			// Reaching the end with a display index set resets it to show everything and fires the
			// callback once. The callback is cleared before the call, so a callback that sets a
			// new one keeps it. This happens in any walk, measurement included.
			if (i >= text.Length && _displayIndex >= 0) {
				_displayIndex = -1;
				if (_displayCallback != null) {
					TweenCallback cb = _displayCallback;
					_displayCallback = null;
					cb();
				}
			}
		}

		/// <summary>
		/// Measures by walking the layout from the origin with the same wrapping rules as Render,
		/// and keeps the first line's glyph height for vertical centring.
		/// </summary>
		public void GetTextSize(string text, out int width, out int height, out int charCount, out int lineCount) {
			int xwidth = 0;
			int xheight = 0;
			int xcharCount = 0;
			int xlineCount = 1;
			_firstLineHeight = 0;

			Iterate(0, 0, (TextAttributeState textAttr) => {
				int localX = textAttr.curX - textAttr.baseX;
				int localY = textAttr.curY - textAttr.baseY;
				xwidth = Math.Max(xwidth, localX + textAttr.tile.AdvanceX);
				if (!textAttr.isSprite) {
					// Icons count toward width but not height.
					// Lines go down in y, so a later line adds its depth below the first.
					xheight = Math.Max(xheight, textAttr.frame.Height - localY);
					if (textAttr.lineCount == 1)
						_firstLineHeight = Math.Max(_firstLineHeight, textAttr.frame.Height);
				}
				xcharCount++;
				xlineCount = textAttr.lineCount;
				return true;
			});

			width = xwidth;
			height = xheight;
			charCount = xcharCount;
			lineCount = xlineCount;
		}

		/// <summary>
		/// Order layer and alpha combine with the values already on the piece; position, shade and
		/// palette are overwritten.
		/// </summary>
		private void FormatPiece(float x, float y, SpritePiece piece, RenderAttributes attributes, SpriteColorScheme palette) {
			piece.offsetX = x;
			piece.offsetY = y;
			piece.orderLayer += attributes.orderLayer;
			piece.orderLayer += LayerOffset;
			piece.alpha *= attributes.alpha;
			piece.shade = brightness;
			piece.palette = palette;
		}

		/// <summary>
		/// Called with i on '&lt;'; parses "name=args" or "/name" up to '&gt;' and leaves i on
		/// '&gt;' or at the end of the text. Example: "&lt;shd=-2&gt;" gives node "shd" and
		/// arguments "-2", and pushes the current colour with shade -2. Returns a sprite layer only
		/// for icon tags that resolve; otherwise it returns null.
		/// </summary>
		protected SpriteLayer ReadStyleChange(string text, ref int i, TextAttributeState textAttr) {
			i = i + 1;

			string currentNode = null;
			string currentArguments = null;

			StringBuilder sb = new StringBuilder();

			bool start = true;
			// A '<' as the last character is dropped.
			if (i >= text.Length)
				return null;
			if (text[i] == '/') {
				start = false;
				i = i + 1;
			}
			while (i < text.Length) {
				char c = text[i];
				if (c == '>')
					break;
				else if (c == '=') {
					currentNode = sb.ToString();
					sb = new StringBuilder();
				} else
					sb.Append(c);
				i = i + 1;
			}
			
			if (currentNode == null) {
				currentNode = sb.ToString();
				currentArguments = String.Empty;
			} else {
				currentArguments = sb.ToString();
			}

			switch (TextAttribute.GetAttributeFromTag(currentNode)) {
				case TextAttribute.Kind.LineBreak:
					textAttr.AddLineBreak(16);
					break;
				case TextAttribute.Kind.Hue:
					if (!start) {
						textAttr.PopColor();
						break;
					}
					// Opening sets the hue from the argument and pushes the result; the closing
					// tag pops it.
					SpriteColorScheme hueColor = textAttr.color;
					hueColor.secondChannel.hue = GraphicCanvas.StringToHue(currentArguments);
					textAttr.PushColor(hueColor);
					break;
				case TextAttribute.Kind.Shade:
					if (!start) {
						textAttr.PopColor();
						break;
					}
					SpriteColorScheme shadeColor = textAttr.color;
					sbyte shade;
					// A shade that can't be parsed or is out of range leaves shade at 0.
					SByte.TryParse(currentArguments, out shade);
					shadeColor.secondChannel.shade = shade;
					textAttr.PushColor(shadeColor);
					break;
				case TextAttribute.Kind.Image:
					// The icon colour is pushed before the lookup, and Iterate pops it after the
					// icon, also when the sprite isn't found. The argument is "sprite.layer",
					// split at the first '.'.
					if (start) {
						textAttr.PushColor(SpriteColor);
						textAttr.isSprite = true;
						string[] position = currentArguments.Split(new[] { '.' }, 2);

						SpriteObject spriteObj = SpriteBank.Instance.FindSprite(position[0]);
						if (spriteObj != null) {
							return spriteObj.FindLayer(position[1]);
						}
					}
					break;
				case TextAttribute.Kind.KeyBind:
					if (start) {
						textAttr.PushColor(SpriteColor);
						textAttr.isSprite = true;

						// Enum.Parse ignores case here and throws on a name that isn't an
						// InputButtonKind.
						InputButtonKind keyKind = (InputButtonKind)Enum.Parse(typeof(InputButtonKind), currentArguments, true);
						SpriteObject keyObj = SpriteBank.Instance.FindSprite("input");

						if (keyObj != null) {
							string keyName = _playerInstance.Input.GetIconForKey(keyKind);
							return keyObj.FindLayer(keyName);
						}
					}
					break;
				// Waving and underlining are plain flags, so the first closing tag ends them even
				// when they are nested.
				case TextAttribute.Kind.Wave:
					textAttr.waving = start;
					break;
				case TextAttribute.Kind.Link:
					textAttr.underlined = start;
					if (start) {
						textAttr.PushColor(LinkColor);
					} else {
						textAttr.PopColor();
					}
					break;
				default:
					Log.Write(LogKind.Error, "Text control tag not supported: " + currentNode);
					break;
			}
			return null;
		}

		/// <summary>
		/// Draws one caret piece from the font's 0x7C tile, with its frame chosen by clock time
		/// like the other glyphs, in TextColor, and appends it to the given list.
		/// </summary>
		private void DrawCarret(List<SpritePiece> pieces, RenderAttributes attributes, int curX, int curY) {
			SpriteTile carretTile = _textLayer.FindTile(0x7C);
			if (carretTile == null)
				return;
			
			float time = _playerInstance.clock.time;

			int frameNum = carretTile.CalculateFrameNumber(time, 2.0f, true, false);
			SpriteFrame carretFrame = carretTile.FindFrame(frameNum);

			if (carretFrame == null)
				return;
			
			SpritePiece pc;
			pc = SpritePiece.Allocate();
			pc.SetFrame(carretFrame);

			FormatPiece(curX, curY, pc, attributes, TextColor);
			pieces.Add(pc);
		}
	}
}
