using System;
using System.Collections.Generic;
using System.Linq;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.UI;
using UnityEngine;
using Xunit;
using static Lunar.Tests.StartTests;

namespace Lunar.Tests
{
	/// <summary>
	/// Widgets on player 0's canvas, driven by frames, keys and touches as a game drives them. The
	/// repository's placeholder atlas supplies the sprites: 16-pixel widget tiles and an 8-pixel font.
	/// </summary>
	public class WidgetsTests
	{
		GraphicCanvas canvas;

		public WidgetsTests()
		{
			canvas = StartScene(1).FindPlayer(0).Canvas;
		}

		T Add<T>(Component parent, string name) where T : UIWidget
		{
			var obj = new GameObject(name);
			obj.transform.SetParent(parent.transform);
			return obj.AddComponent<T>();
		}

		static void Press(KeyCode key)
		{
			UnityEngine.Input.SetKey(key, true);
			Frames(1);
			UnityEngine.Input.SetKey(key, false);
			Frames(1);
		}

		/// <summary>
		/// Clicks canvas pixel (x, y) on the 1920x1080 screen, where the 320x256 view sits centred
		/// at scale 4: pressed in one frame, released in the next.
		/// </summary>
		static void Tap(int x, int y)
		{
			UnityEngine.Input.mousePosition = new Vector3((1920 - 320 * 4) / 2 + x * 4 + 2, (1080 - 256 * 4) / 2 + y * 4 + 2, 0);
			UnityEngine.Input.SetMouseButton(true);
			Frames(1);
			UnityEngine.Input.SetMouseButton(false);
			Frames(1);
		}

		UIWindow Window(int tilesX, int tilesY)
		{
			var window = Add<UIWindow>(canvas, "window");
			window.tilesX = tilesX;
			window.tilesY = tilesY;
			window.HorizontalAlign = WidgetHorizontalAlign.Center;
			window.VerticalAlign = WidgetVerticalAlign.Center;
			return window;
		}

		static int[] Rect(UIWidget w)
		{
			w.GetRect(out int x1, out int y1, out int x2, out int y2);
			return new[] { x1, y1, x2, y2 };
		}

		[Fact]
		public void AWindowAndItsButtonTakeTheirRectsAndDrawTheirTiles()
		{
			var window = Window(10, 6);
			var button = Add<UIButton>(window, "ok");
			button.tilesX = 4;
			button.PositionX = 1;
			button.PositionY = 1;
			button.VerticalAlign = WidgetVerticalAlign.Top;
			button.Hidden = true;
			Frames(1);
			var vertices = Drawn(canvas).vertices;
			int left = (320 - 160) / 2, bottom = (256 - 96) / 2;
			Assert.Equal(new[] { left, bottom, left + 160, bottom + 96 }, Rect(window));
			Assert.Equal(4 * 10 * 6, vertices.Length);
			Assert.Equal(left, vertices.Min(v => v.x));
			Assert.Equal(bottom + 96, vertices.Max(v => v.y));

			// Shown, with a one-tile margin on the window's left.
			button.Hidden = false;
			window.MarginLeft = 1;
			Frames(1);
			Assert.Equal(new[] { left + 32, bottom + 96 - 32, left + 32 + 64, bottom + 96 - 16 }, Rect(button));
			Assert.Equal(4 * (10 * 6 + 4), Drawn(canvas).vertices.Length);

			// A window whose sprite is missing draws nothing, but its button still draws.
			window.OverrideSprite = true;
			window.SpriteName = "missing";
			Frames(1);
			Assert.Equal(4 * 4, Drawn(canvas).vertices.Length);

			// Expanding right from the canvas's left edge, a frame stops at the nearer of two on its row.
			var grow = Add<UIFrame>(canvas, "grow");
			grow.ExpandMode = WidgetExpandMode.Horizontal;
			foreach (int x in new[] { 12, 6 })
				Add<UIFrame>(canvas, "block" + x).PositionX = x;
			Frames(2);
			Assert.Equal(6 * 16, Rect(grow)[2]);
		}

		[Fact]
		public void NavigationSkipsHiddenWidgetsAndTouchesPickTheTopmostWidget()
		{
			var window = Window(10, 6);
			var a = Add<UIButton>(window, "a");
			var b = Add<UIButton>(window, "b");
			var c = Add<UIButton>(window, "c");
			a.TargetRight = b;
			b.TargetRight = c;
			b.Hidden = true;
			var frame = Add<UIFrame>(window, "frame");
			frame.tilesX = 2;
			frame.tilesY = 2;
			frame.PositionX = 6;
			int interacted = 0;
			window.SetEventCallback(WidgetEvent.Interact, w => interacted++);
			Frames(1);
			canvas.SetFocus(a);
			Press(KeyCode.RightArrow);
			Assert.Same(c, canvas.Focus);

			// a and c overlap: the later sibling gets the touch.
			Assert.Same(c, canvas.GetWidgetAt(Rect(a)[0] + 1, Rect(a)[1] + 1));
			// The frame is not solid: its tap reaches the window, which flashes before calling back.
			Assert.Same(frame, canvas.GetWidgetAt(Rect(frame)[0] + 1, Rect(frame)[1] + 1));
			Tap(Rect(frame)[0] + 1, Rect(frame)[1] + 1);
			Assert.Equal(0, interacted);
			Frames(2);
			Assert.Equal(1, interacted);
		}

		[Fact]
		public void AHotkeyButtonInteractsAfterItsFlashAndIgnoresThePrimaryAction()
		{
			var button = Add<UIButton>(canvas, "use");
			button.ButtonKind = InputButtonKind.SecondaryAction;
			int interacted = 0;
			button.SetEventCallback(WidgetEvent.Focus, null);
			button.SetEventCallback(WidgetEvent.Interact, w => interacted++);
			Frames(1);
			canvas.SetFocus(button);

			Press(KeyCode.Z);
			Frames(2);
			Assert.Equal(0, interacted);
			UnityEngine.Input.SetKey(KeyCode.X, true);
			Frames(2);
			Assert.Equal(0, interacted);
			Frames(1);
			Assert.Equal(1, interacted);

			// A click on the button, at the canvas's top left where the cursor widget keeps its rect,
			// presses it as well.
			Tap(Rect(button)[0] + 1, Rect(button)[3] - 1);
			Frames(3);
			Assert.Equal(2, interacted);
		}

		[Fact]
		public void SpinnerSliderRadiosAndNumberFieldChooseValues()
		{
			var spinner = Add<UISpinner>(canvas, "spinner");
			spinner.MaxValue = 3;
			spinner.Value = 3;
			spinner.filter = (s, value) => value % 2 == 1;
			int changes = 0;
			spinner.SetEventCallback(WidgetEvent.Change, w => changes++);

			var slider = Add<UISlider>(canvas, "slider");
			slider.tilesX = 10;
			slider.PositionY = 4;

			var group = Window(6, 6);
			var radios = Enumerable.Range(0, 3).Select(i => Add<UIRadio>(group, "radio" + i)).ToList();

			var field = Add<UIField>(canvas, "number");
			field.Mask = InputFieldMask.Number;
			field.tilesX = 6;
			field.PositionY = 6;
			Frames(1);

			canvas.SetFocus(spinner);
			Press(KeyCode.RightArrow);
			Press(KeyCode.Z);
			Assert.Equal(1, spinner.Value);
			Assert.Equal(1, changes);

			slider.Changed = false;
			Tap(40, Rect(slider)[1] + 8);
			Assert.Equal(40 * 100 / 160, slider.CurrentValue);
			Assert.True(slider.Changed);

			radios[0].OnInput(InputButtonKind.PrimaryAction);
			Frames(2);
			Assert.True(radios[1].OnInput(InputButtonKind.PrimaryAction));
			Assert.False(radios[1].Selected);
			Frames(2);
			Assert.Equal(new[] { false, true, false }, radios.Select(r => r.Selected));
			Assert.False(radios[1].OnInput(InputButtonKind.PrimaryAction));

			Assert.Equal("0", field.Content);
			int y = Rect(field)[1] + 8;
			Tap(Rect(field)[2] - 4, y);
			// A tap's sparkle takes the taps on its spot until it is drawn faded out.
			Frames(2);
			Tap(Rect(field)[2] - 4, y);
			Tap(Rect(field)[0] + 4, y);
			Assert.Equal("1", field.Content);
		}

		[Fact]
		public void TheKeyboardTypesIntoAFieldAndClosesOnOk()
		{
			var field = Add<UIField>(canvas, "name");
			Frames(1);
			canvas.SetFocus(field);
			Press(KeyCode.Z);
			var keyboard = canvas.Keyboard;
			Assert.False(keyboard.Hidden);
			Assert.Same(keyboard, canvas.Modal);

			Press(KeyCode.Z);
			Press(KeyCode.RightArrow);
			Press(KeyCode.Z);
			Assert.Equal("Ab", keyboard.Content);
			// Letters, symbols and digits fill rows 3 to 9; ok ends row 9 in column 7.
			for (int i = 0; i < 6; i++)
				Press(KeyCode.DownArrow);
			for (int i = 0; i < 3; i++)
				Press(KeyCode.RightArrow);
			Press(KeyCode.Z);
			Assert.False(keyboard.Hidden);
			for (int i = 0; i < 6; i++)
				Press(KeyCode.UpArrow);
			Press(KeyCode.Z);
			for (int i = 0; i < 6; i++)
				Press(KeyCode.DownArrow);
			Press(KeyCode.Z);

			Assert.True(keyboard.Hidden);
			Assert.Null(canvas.Modal);
			Assert.Same(field, canvas.Focus);
			Assert.Equal("Abg", field.Content);
		}

		[Fact]
		public void TheColourPickerOpensMovesChoosesAndCallsBack()
		{
			var picker = Add<UIColorPicker>(canvas, "colour");
			var picked = new List<string>();
			picker.callback = (hue, shade) => picked.Add(hue + " " + shade);
			Frames(1);
			canvas.SetFocus(picker);
			Press(KeyCode.Z);
			int columns = (int)Math.Sqrt(picker.ColorCount);
			Assert.Equal(columns, picker.tilesX);
			Assert.Equal((picker.ColorCount + columns - 1) / columns, picker.tilesY);
			Assert.Equal(-(columns - 0.5f) * 8, picker.OffsetX);
			Assert.Same(picker, canvas.Modal);

			Press(KeyCode.RightArrow);
			Press(KeyCode.DownArrow);
			Press(KeyCode.Z);
			// One right and one row down from the first entry.
			var chosen = picker.GetColor(1 + columns);
			Assert.Equal(1 + columns, picker.SelectedColorIndex);
			Assert.Equal(new[] { chosen.hue + " " + chosen.shade }, picked);
			Assert.Null(canvas.Modal);
			Assert.Equal(1, picker.tilesX);
		}

		[Fact]
		public void ADialogRunsTheChosenHandler()
		{
			var ran = new List<string>();
			canvas.ShowDialog("Quit?", new List<ModalEntry> {
				new ModalEntry("Yes", InputButtonKind.PrimaryAction, () => ran.Add("yes")),
				new ModalEntry("No", InputButtonKind.Cancel, () => ran.Add("no")) });
			Frames(1);
			var dialog = canvas.FindWidget<UIDialog>("dialog");
			Assert.Same(dialog, canvas.Modal);
			Assert.Equal(13 * 16, Rect(dialog)[2] - Rect(dialog)[0]);

			Press(KeyCode.RightArrow);
			Press(KeyCode.RightArrow);
			Press(KeyCode.Z);
			Assert.Equal(new[] { "no" }, ran);
			Assert.True(dialog.Hidden);
			Assert.Null(canvas.Modal);
		}

		[Fact]
		public void ATabbedWindowShowsOnlyTheSelectedTabsChildren()
		{
			var window = Window(10, 6);
			window.AddTab().Caption = "One";
			window.AddTab().Caption = "Two";
			var first = Add<UIButton>(window, "first");
			var second = Add<UIButton>(window, "second");
			second.TabIndex = 1;
			Frames(1);
			Assert.Equal(6 * 16 + 16, Rect(window)[3] - Rect(window)[1]);
			Assert.True(first.Visible);
			Assert.False(second.Visible);

			canvas.SetFocus(window);
			Press(KeyCode.RightArrow);
			Assert.Equal(1, window.SelectedTab);
			Assert.False(first.Visible);
			Assert.True(second.Visible);

			var tab = window.Tabs.First();
			Tap(tab.x1 + 1, tab.y1 + 1);
			Frames(1);
			Assert.Equal(0, window.SelectedTab);
			Assert.True(first.Visible);

			// Removing the selected last tab selects the one now last.
			Press(KeyCode.RightArrow);
			window.RemoveTab(window.Tabs.Last());
			Assert.Equal(0, window.SelectedTab);
		}

		class TextProbe : TextRenderer
		{
			public TextProbe(PlayerInstance player) : base(player) {}

			/// <summary>
			/// Each glyph laid out from (0, 0): its character, position, second-channel hue and
			/// shade, and whether it waves.
			/// </summary>
			public List<string> Glyphs()
			{
				var glyphs = new List<string>();
				Iterate(0, 0, a => {
					glyphs.Add(string.Format("{0}{1},{2} {3}{4}{5}", Value[a.index], a.curX, a.curY, a.color.secondChannel.hue, a.color.secondChannel.shade, a.waving ? " ~" : ""));
					return true;
				});
				return glyphs;
			}
		}

		[Fact]
		public void TextLaysOutTagsWrapsAlignsTypesAndTranslates()
		{
			var player = canvas.playerInstance;
			var text = new TextProbe(player);
			text.TextColor = SpriteColorScheme.Colorize(Hue.Gray, 1);
			text.SetRect(0, 0, 24, 16);
			text.Content = "<hue=red>A</hue>B <shd=-2><wav>C</wav></shd>D";
			// Glyphs are 8 wide and lines 16 apart: "AB " fills the width, "CD" goes on the next line.
			Assert.Equal(new[] { "A0,0 Red1", "B8,0 Gray1", " 16,0 Gray1", "C0,-16 Gray-2 ~", "D8,-16 Gray1" }, text.Glyphs());
			Assert.Equal(2, text.LineCount);
			Assert.Equal(24, text.TextWidth);
			Assert.Equal(16 + 8, text.TextHeight);
			// Tags take no width: "ab " and "cdef" are 24 + 32 pixels, within 64.
			text.SetRect(0, 0, 64, 16);
			text.Content = "ab <hue=red>cdef</hue>";
			Assert.Equal(1, text.LineCount);

			text.DisplayIndex = 1;
			int revealed = 0;
			text.DisplayCallback = () => revealed++;
			text.Content = "Hello";
			Assert.Equal(2, text.Glyphs().Count);
			text.DisplayIndex = 4;
			text.Glyphs();
			Assert.Equal(1, revealed);
			Assert.Equal(-1, text.DisplayIndex);

			text.Content = "#menu.ok";
			// Resources/Localization/english.txt holds "system.menu.ok=OK".
			Assert.Equal("OK", text.Value);
			text.Content = "#menu.none";
			Assert.Equal("system.menu.none", text.Value);

			// Centred text: two 8-pixel glyphs in the middle of a 64-by-32-pixel rect.
			Frames(1);
			text.Content = "Hi";
			text.SetRect(100, 0, 164, 32);
			text.Render(canvas, new RenderAttributes { alpha = 1, scale = 1 }, WidgetHorizontalAlign.Center, WidgetVerticalAlign.Center);
			Frames(1);
			var glyphs = Drawn(canvas).vertices.Where(v => v.x >= 100).ToList();
			Assert.Equal(new[] { 124f, 140f }, new[] { glyphs.Min(v => v.x), glyphs.Max(v => v.x) });
			Assert.Equal(new[] { 16f - 4, 16f + 4 }, new[] { glyphs.Min(v => v.y), glyphs.Max(v => v.y) });
		}

		[Fact]
		public void FadesSlidesBlinksAndLayerAnimationsFollowTheClock()
		{
			var a = Add<UIFrame>(canvas, "a");
			var b = Add<UIFrame>(canvas, "b");
			b.tilesX = 4;
			var c = Add<UIFrame>(canvas, "c");
			var sprite = Add<UISprite>(canvas, "sprite");
			sprite.SpriteName = "sparks";
			var layer = sprite.AddLayer();
			Frames(1);

			a.FadeOut(0.5f);
			b.SlideInLeft(1);
			Assert.Equal(-(320 + 64), b.OffsetX);
			c.StartBlink(1, 2);
			Frames(1);
			Assert.Equal(0.5f, a.Alpha);
			Assert.Equal(0.5f, c.Alpha);
			Frames(1);
			Assert.Equal(-(320 + 64) * (1 - 0.5f * 0.5f * 0.5f), b.OffsetX);
			Frames(2);
			Assert.Equal(0, b.OffsetX);
			Assert.False(b.HasTweens());

			layer.HorizontalAnimation.Mode = LayerAnimationMode.Tween;
			layer.HorizontalAnimation.Speed = 10;
			layer.HorizontalAnimation.MinOfs = -4;
			layer.HorizontalAnimation.MaxOfs = 4;
			layer.VerticalAnimation.Mode = LayerAnimationMode.Scroll;
			layer.VerticalAnimation.Speed = 1;
			Frames(1);
			// A tween of Speed 10 swings from Min to Max and back once a second; a scroll of Speed
			// 1 moves a pixel every 0.1 seconds.
			float t = Time.time;
			float tween = Mathf.Lerp(-4, 4, 2 * (t % 1 < 0.5f ? t % 1 : 1 - t % 1));
			Assert.Equal(tween, layer.HorizontalAnimation.ApplyLayerAnimation(0), 4);
			Assert.Equal(t * 10, layer.VerticalAnimation.ApplyLayerAnimation(0), 4);
			// The sprite widget draws its layer moved by both, the scroll wrapped at the tile height.
			var quad = Drawn(canvas).vertices;
			Assert.Equal(Rect(sprite)[0] + tween, quad.Min(v => v.x), 3);
			Assert.Equal(Rect(sprite)[1] + t * 10 % 16, quad.Min(v => v.y), 3);
		}

		[Fact]
		public void CloningAWidgetGridLinksTheClones()
		{
			var below = Add<UIButton>(canvas, "below");
			var slot = Add<UISprite>(canvas, "slot_0");
			slot.tilesX = 3;
			slot.tilesY = 2;
			slot.PositionY = 1;
			slot.TargetDown = below;
			slot.AddLayer().Name = "base";
			Add<UIText>(slot, "number");
			Frames(1);

			var clones = new List<UISprite>();
			WidgetUtils.CloneWidgetGrid(slot, 1, 3, w => clones.Add(w));
			Assert.Equal(new[] { "slot_0", "slot_1", "slot_2" }, clones.Select(w => w.name));
			Assert.Equal(new[] { 1, 1 + 3, 1 + 6 }, clones.Select(w => w.PositionY));
			Assert.Same(clones[1], slot.TargetDown);
			Assert.Same(slot, clones[1].TargetUp);
			Assert.Same(clones[2], clones[1].TargetDown);
			Assert.Same(clones[1], clones[2].TargetUp);
			Assert.Same(below, clones[2].TargetDown);
		}

		[Fact]
		public void ASavedWidgetTreeLoadsBack()
		{
			var hud = Window(8, 5);
			hud.name = "hud";
			hud.AddTab().Caption = "Stats";
			var bar = Add<UISprite>(hud, "bar");
			bar.SpriteName = "sparks";
			var layer = bar.AddLayer();
			layer.Mirror = true;
			layer.HorizontalAnimation.Mode = LayerAnimationMode.Scroll;
			layer.HorizontalAnimation.Speed = 3;
			var hp = Add<UIGauge>(hud, "hp");
			hp.Percent = 30;
			hp.TargetUp = bar;
			hp.OverrideMainColor = true;
			hp.MainColor = SpriteColorScheme.Colorize(Hue.Red, 2);
			var check = Add<UIToggle>(hud, "check");
			check.Selected = true;
			var label = Add<UIText>(canvas, "label");
			label.Content = "Level 3";
			label.HorizontalAlign = WidgetHorizontalAlign.Right;
			var use = Add<UIButton>(hud, "use");
			use.ButtonKind = InputButtonKind.SecondaryAction;
			Frames(1);
			use.Content = "Use";
			string saved = canvas.Save();
			Frames(1);
			var drawn = Drawn(canvas).vertices;

			// Loaded in play, as a game loads it, and drawn at the same time.
			var copy = StartScene(1).FindPlayer(0).Canvas;
			Frames(1);
			Assert.True(copy.Load(saved));
			Frames(1);
			Assert.Equal(saved, copy.Save());
			Assert.Equal(drawn, Drawn(copy).vertices);
			var loadedHud = copy.FindWidget<UIWindow>("hud");
			Assert.Same(loadedHud.FindWidget<UISprite>("bar"), loadedHud.FindWidget<UIGauge>("hp").TargetUp);
			Assert.Equal(30, loadedHud.FindWidget<UIGauge>("hp").Percent);

			var single = Add<UIGauge>(copy, "single");
			Assert.True(single.Load(Lunar.XML.XMLWriter.WriteToString(hp.Save())));
			Assert.Equal(30, single.Percent);
			Assert.Equal(Hue.Red, single.MainColor.secondChannel.hue);
		}

		[Fact]
		public void FocusOnEntityPinsAWidgetOverTheEntity()
		{
			var marker = Add<UIFrame>(canvas, "marker");
			marker.tilesX = 2;
			Frames(1);
			canvas.Camera.X = 10;
			canvas.Camera.Y = 5;
			var entity = new TestEntity { x = 12.5f, y = 8.25f };
			marker.FocusOnEntity(entity, 0, 0);

			// 16 pixels a unit from the camera, centred, y measured down from the canvas top.
			float px = (12.5f - 10) * 16 - 16, py = 256 - (8.25f - 5) * 16;
			Assert.Equal(WidgetVerticalAlign.Top, marker.VerticalAlign);
			Assert.Equal((int)Math.Floor(px / 16), marker.PositionX);
			Assert.Equal((int)Math.Floor(py / 16), marker.PositionY);
			Assert.Equal((int)(px % 16), marker.BaseOffsetX);
			Assert.Equal(16 - (int)(py % 16), marker.BaseOffsetY);
		}
	}
}
