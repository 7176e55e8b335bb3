/*
 * Starts the engine the way a Unity scene would and checks what the player-facing parts do over
 * frames. StartScene resets the host loop, fixes a 1920 x 1080 screen, and adds a canvas and a
 * GameManager whose fields are set before it wakes. Frames then advances the loop in fixed
 * quarter-second steps. Each test calls StartScene, or resets HostLoop itself, because the
 * manager, screen size and loop time are static state shared between tests. TestView and
 * TestEntity are minimal subclasses that count lifecycle calls and hold plain positions, so
 * results can be read back from drawn meshes, counters and the camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Sprites;
using Lunar.UI;
using UnityEngine;
using Xunit;

namespace Lunar.Tests
{
	/// <summary>
	/// The engine started as Unity starts it: a scene with a canvas and a GameManager, driven by
	/// HostLoop frames.
	/// </summary>
	public class StartTests
	{
		/// <summary>
		/// Every frame advances time by this amount, so four frames make one second; the
		/// queued-call, fps, transition and camera expectations are all worked from it.
		/// </summary>
		public const float Step = 0.25f;

		/// <summary>
		/// A scene holding a canvas and a manager with the given player count, as the scene file
		/// would set it before Awake.
		/// </summary>
		public static GameManager StartScene(int players, ScreenSplitMode split = ScreenSplitMode.Horizontal)
		{
			HostLoop.Reset();
			Screen.width = 1920;
			Screen.height = 1080;
			new GameObject("Canvas").AddComponent<GraphicCanvas>();
			var obj = new GameObject("GameManager");
			// Adding the component while the object is inactive lets startCount and
			// screenSplitMode be set before Awake; under Unity rules, reactivating the object
			// below is what runs Awake.
			obj.SetActive(false);
			var manager = obj.AddComponent<GameManager>();
			manager.startCount = players;
			manager.screenSplitMode = split;
			obj.SetActive(true);
			return manager;
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				HostLoop.Frame(Step);
		}

		/// <summary>
		/// The mesh of one of the canvas's output layers ("Color", "Shadow") as last rendered.
		/// </summary>
		public static Mesh Drawn(GraphicCanvas canvas, string kind = "Color")
		{
			// Walks Layers/Output_<kind> under the canvas and returns that output's shared mesh,
			// so a test reads exactly what the last frame produced.
			return canvas.transform.FindChild("Layers").FindChild("Output_" + kind).GetComponent<MeshFilter>().sharedMesh;
		}

		public class TestView : GameView
		{
			/// <summary>
			/// Counters let tests check how often the activity lifecycle hooks ran, for example
			/// Initialize only once across repeated shows.
			/// </summary>
			public int shown, hidden, initialized;
			public float x = 100, y = 50;

			protected override void Initialize() { initialized++; }
			public override void OnShow() { shown++; }
			public override void OnHide() { hidden++; }

			/// <summary>
			/// Draws one "cursor"/"base" sprite frame in screen coordinates at (x, y), so the Color
			/// mesh holds a single quad spanning x..x+Width and y..y+Height.
			/// </summary>
			public override void Render(ref RenderAttributes attr)
			{
				var piece = SpritePiece.Allocate();
				piece.SetFrame(SpriteBank.Instance.FindSprite("cursor").FindFrame("base"));
				piece.coordMode = CoordKind.Screen;
				piece.offsetX = x;
				piece.offsetY = y;
				canvas.Add(piece);
			}
		}

		public class TestEntity : GameEntity
		{
			/// <summary>
			/// dx defaults to 1 so the entity reports a non-zero direction; the remaining overrides
			/// are empty because the camera only reads position.
			/// </summary>
			public float x, y, dx = 1, dy;

			public override void GetPosition(out float x, out float y) { x = this.x; y = this.y; }
			public override void GetDirection(out float dX, out float dY) { dX = dx; dY = dy; }
			public override void SetPosition(float x, float y) { this.x = x; this.y = y; }
			public override void Update(float deltaTime) {}
			protected override void Init() {}
			public override void Serialize(System.IO.BinaryWriter writer) {}
			public override void Unserialize(System.IO.BinaryReader reader) {}
		}

		[Fact]
		public void StartMakesThePlayersFollowsTheScreenAndRunsQueuedCalls()
		{
			var manager = StartScene(2);
			var canvas = UnityEngine.Object.FindObjectOfType<GraphicCanvas>();

			Assert.Same(manager, GameManager.Instance);
			Assert.Equal(2, GameManager.PlayerCount);
			Assert.Same(canvas, manager.FindPlayer(0).Canvas);
			Assert.Same(manager.FindPlayer(0), canvas.playerInstance);
			// Two players stacked: both views fit in the screen's height.
			Assert.Equal(Math.Min(1920 / 320, 1080 / (2 * 256)), GameManager.ReferenceScale);

			// Shrinking the screen and player count recomputes the scale: min(1280 / 320, 720 /
			// 256) = min(4, 2) = 2 with integer division. Player 1 is deactivated, not removed.
			Screen.width = 1280;
			Screen.height = 720;
			GameManager.PlayerCount = 1;
			Assert.Equal(Math.Min(1280 / 320, 720 / 256), GameManager.ReferenceScale);
			Assert.False(manager.FindPlayer(1).gameObject.activeSelf);

			// One frame runs first so that Time.time has advanced before start is taken.
			Frames(1);
			float start = Time.time;
			var calls = new List<string>();
			// B is queued with the smaller first argument, yet the expected order is A at 2
			// seconds, then B one step later at 2.25; twelve frames (3 s) cover both calls.
			manager.Queue(2, () => calls.Add("A " + (Time.time - start)));
			manager.Queue(1, () => calls.Add("B " + (Time.time - start)));
			Frames(12);
			Assert.Equal(new[] { "A 2", "B 2.25" }, calls);
		}

		[Fact]
		public void TheFrameCounterShowsFramesPerSecond()
		{
			var canvas = StartScene(1).FindPlayer(0).Canvas;
			canvas.showFPS = true;
			Frames(6);
			// With 0.25 s steps the counter should read "4 fps"; the six frames span 1.5 seconds.
			Assert.Equal((int)(1 / Step) + " fps", canvas.FindWidget<UIText>("fps").Content);
		}

		/// <summary>A script of the scene whose Awake runs before the manager's.</summary>
		class EarlyReader : MonoBehaviour
		{
			public GameManager seen;
			/// <summary>
			/// Reading Instance here must return the manager already started, with startCount
			/// applied, before the manager's own Awake has run.
			/// </summary>
			void Awake() { seen = GameManager.Instance; }
		}

		[Fact]
		public void AScriptReadingTheManagerBeforeItsAwakeGetsItStarted()
		{
			// Unlike StartScene, no canvas is created here, yet players and the composer are still
			// expected to exist.
			HostLoop.Reset();
			var obj = new GameObject("GameManager");
			obj.SetActive(false);
			var reader = obj.AddComponent<EarlyReader>();
			var manager = obj.AddComponent<GameManager>();
			manager.startCount = 2;
			obj.SetActive(true);

			Assert.Same(manager, reader.seen);
			Assert.Equal(2, GameManager.PlayerCount);
			Assert.NotNull(manager.FindPlayer(1));
			Assert.NotNull(manager.Composer);
		}

		[Fact]
		public void GrowingAfterAShrinkReactivatesTheInactivePlayers()
		{
			var manager = StartScene(3);
			// Dropping to one player deactivates players 1 and 2; raising the count to 2 must
			// reactivate only player 1.
			GameManager.PlayerCount = 1;
			GameManager.PlayerCount = 2;

			Assert.Equal(2, GameManager.PlayerCount);
			Assert.True(manager.FindPlayer(1).gameObject.activeSelf);
			Assert.False(manager.FindPlayer(2).gameObject.activeSelf);
		}

		[Fact]
		public void TheCanvasDrawsThePlayersActivity()
		{
			var manager = StartScene(1);
			PlayerInstance player = manager.FindPlayer(0);
			var first = new GameObject("title");
			first.transform.SetParent(player.transform);
			var view = first.AddComponent<TestView>();

			// A GameView parented under the player becomes its current activity within two frames
			// and is shown once.
			Frames(2);
			Assert.Same(view, player.CurrentActivity);
			Assert.Equal(1, view.shown);
			var frame = SpriteBank.Instance.FindSprite("cursor").FindFrame("base");
			var vertices = Drawn(player.Canvas).vertices;
			Assert.Equal(4, vertices.Length);
			Assert.Equal(view.x, vertices.Min(v => v.x));
			Assert.Equal(view.x + frame.Width, vertices.Max(v => v.x));
			Assert.Equal(view.y, vertices.Min(v => v.y));
			Assert.Equal(view.y + frame.Height, vertices.Max(v => v.y));

			var second = new GameObject("game");
			second.transform.SetParent(player.transform);
			var next = second.AddComponent<TestView>();
			next.x = 10;
			// Three switches happen within one frame: view is hidden twice and shown again in
			// between, next is shown twice, and view's Initialize still runs only once. The
			// inactive activity's object ends up deactivated.
			player.SetActivity(next);
			player.SetActivity(view);
			player.SetActivity(next);
			Frames(1);
			Assert.False(first.activeSelf);
			Assert.Equal(2, view.hidden);
			Assert.Equal(1, view.initialized);
			Assert.Equal(2, next.shown);
			Assert.Equal(next.x, Drawn(player.Canvas).vertices.Min(v => v.x));
		}

		[Fact]
		public void SplitScreenPlacesEachPlayersView()
		{
			var manager = StartScene(2, ScreenSplitMode.Vertical);
			var second = new GameObject("Canvas1").AddComponent<GraphicCanvas>();
			// StartScene creates only one canvas, so player 1 is given its own before the split is
			// checked.
			manager.FindPlayer(1).SetCanvas(second);
			Frames(2);

			// Side by side: both views fit in the screen's width.
			int scale = Math.Min(1920 / (2 * 320), 1080 / 256);
			float width = 320 * scale, height = 256 * scale;
			float left = (1920 - 2 * width) / 2, bottom = (1080 - height) / 2;
			// Vertical split: player 0 on the right, player 1 on the left.
			var expected = new[] { left + width, left };
			for (int id = 0; id < 2; id++)
			{
				var canvas = manager.FindPlayer(id).Canvas;
				// Scale = min(1920 / 640, 1080 / 256) = min(3, 4) = 3, so each view is 960 x 768,
				// left = 0 and bottom = 156. A point a quarter across and halfway up each view
				// maps to local (320 / 4, 256 / 2) = (80, 128).
				manager.Composer.ConvertScreenToLocal(new Vector2(expected[id] + width / 4, bottom + height / 2), canvas, out int x, out int y);
				Assert.Equal(80, x);
				Assert.Equal(128, y);
			}
		}

		[Fact]
		public void ATransitionReachesFullAtHalfItsDurationCallsBackAndClears()
		{
			var manager = StartScene(1);
			var canvas = manager.FindPlayer(0).Canvas;
			Frames(1);
			int called = 0;
			float calledAt = -1;
			float start = Time.time;
			// With 0.25 s frames and a duration of 2, the value climbs 0.25 per frame to 1 at 1
			// second, which is when the callback fires once. It then falls back to 0, the
			// transition ends and the texture returns to white.
			canvas.Transition.Fade(TransitionStyle.Fade, 2, () => { called++; calledAt = Time.time - start; });

			var values = new List<float>();
			for (int i = 0; i < 8; i++)
			{
				Frames(1);
				values.Add(canvas.Transition.Value);
				if (i == 1)
					Assert.NotSame(Texture2D.whiteTexture, canvas.Transition.Texture);
			}
			Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f, 0.75f, 0.5f, 0.25f, 0f }, values);
			Assert.Equal(1, called);
			Assert.Equal(1f, calledAt);
			Assert.False(canvas.Transition.Active);
			Assert.Same(Texture2D.whiteTexture, canvas.Transition.Texture);
		}

		[Fact]
		public void TheCameraFollowsItsTargetAndShakes()
		{
			var manager = StartScene(1);
			var canvas = manager.FindPlayer(0).Canvas;
			Frames(1);
			var camera = canvas.Camera;
			var target = new TestEntity { x = 20, y = 15 };

			camera.mode = CameraMode.Static;
			camera.Target = target;
			// Centred: half the view (in 16-pixel units) left of and below the target.
			Assert.Equal(20 - 320 / 32f, camera.X);
			Assert.Equal(15 - 256 / 32f, camera.Y);

			camera.mode = CameraMode.Dynamic;
			Frames(1);
			Assert.Equal(20 - 320 / 32f, camera.X);
			target.x = 40;
			float x = camera.X;
			Frames(1);
			// The chase moves at 4 units a second, an eighth of it in the first frame.
			Assert.Equal(x + Step * 4 * 0.125f, camera.X, 4);
			Assert.Equal(15 - 256 / 32f, camera.Y);

			// Four frames later, the shake vector's length equals 2, the first argument, to four
			// decimal places.
			camera.Shake(2, 1);
			Frames(4);
			var shake = camera.ShakeDir;
			Assert.Equal(2, Mathf.Sqrt(shake.x * shake.x + shake.y * shake.y), 4);
		}

		[Fact]
		public void AKeyPressReachesTheInputSchemeForOneFrameAndTheFocusedWidget()
		{
			var manager = StartScene(1);
			var player = manager.FindPlayer(0);
			var obj = new GameObject("ok");
			obj.transform.SetParent(player.Canvas.transform);
			var button = obj.AddComponent<UIButton>();
			int interacted = 0;
			button.SetEventCallback(WidgetEvent.Interact, w => interacted++);
			Frames(1);
			// Focus is set after one frame so the button has already been through a frame on the
			// canvas.
			player.Canvas.SetFocus(button);

			// The press is visible at once, both through the named action and through the Buttons
			// lookup. It lasts only until the next frame.
			UnityEngine.Input.SetKey(KeyCode.Z, true);
			Assert.True(player.Input.primaryAction.WasPressed);
			Assert.True(player.Input.Buttons[Lunar.Input.InputButtonKind.PrimaryAction].WasPressed);
			Assert.False(player.Input.secondaryAction.WasPressed);
			Frames(1);
			Assert.False(player.Input.primaryAction.WasPressed);
			Assert.Equal(0, interacted);
			// The interact callback fires on the third frame after the press and only once.
			// Holding the key or releasing it does not fire it again.
			Frames(2);
			Assert.Equal(1, interacted);
			UnityEngine.Input.SetKey(KeyCode.Z, false);
			Frames(2);
			Assert.Equal(1, interacted);
		}
	}
}
