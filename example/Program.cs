// The start of the engine on .NET. Unity would load a scene and send the engine's messages; this
// program does that part and no more: it builds what the scene holds (a canvas with a window and a
// button, then the GameManager), gives player 0 one small activity, runs frames through the
// stand-in's HostLoop and prints what the engine did.
using System;
using UnityEngine;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Sprites;
using Lunar.UI;

namespace Lunar.Example
{
	/// <summary>
	/// The game's activity: draws the cursor sprite in the middle of the canvas.
	/// </summary>
	public class TitleView : GameView
	{
		public override void OnShow()
		{
			Debug.Log("title view shown to player " + playerInstance.ID);
		}

		public override void Render(ref RenderAttributes attr)
		{
			var piece = SpritePiece.Allocate();
			piece.SetFrame(SpriteBank.Instance.FindSprite("cursor").FindFrame("base"));
			piece.coordMode = CoordKind.Screen;
			piece.offsetX = canvas.targetWidth / 2;
			piece.offsetY = canvas.targetHeight / 2;
			canvas.Add(piece);
		}
	}

	public static class Program
	{
		static T AddWidget<T>(Transform parent, string name) where T : UIWidget
		{
			var obj = new GameObject(name);
			obj.transform.SetParent(parent);
			return obj.AddComponent<T>();
		}

		static int DrawnSprites(GraphicCanvas canvas)
		{
			var output = canvas.transform.FindChild("Layers").FindChild("Output_Color");
			return output.GetComponent<MeshFilter>().sharedMesh.vertices.Length / 4;
		}

		public static void Main()
		{
			Debug.Log("resources: " + Resources.Folder);

			// The scene.
			var canvas = new GameObject("Canvas").AddComponent<GraphicCanvas>();
			var window = AddWidget<UIWindow>(canvas.transform, "menu");
			window.tilesX = 10;
			window.tilesY = 6;
			window.HorizontalAlign = WidgetHorizontalAlign.Center;
			window.VerticalAlign = WidgetVerticalAlign.Center;
			var button = AddWidget<UIButton>(window.transform, "start");
			button.Prepare();
			button.Content = "Start";
			button.tilesX = 4;
			button.PositionX = 1;
			button.PositionY = 1;
			button.VerticalAlign = WidgetVerticalAlign.Top;
			button.SetEventCallback(WidgetEvent.Interact, widget => {
				Debug.Log("button '" + widget.name + "' pressed at " + Time.time.ToString("0.00") + " s");
				canvas.Transition.Fade(TransitionStyle.Fade, 1, () => Debug.Log("screen faded out"));
			});

			GameManager manager = GameManager.Instance;
			PlayerInstance player = manager.FindPlayer(0);
			var view = new GameObject("title");
			view.transform.SetParent(player.transform);
			view.AddComponent<TitleView>();

			for (int frame = 1; frame <= 90; frame++)
			{
				if (frame == 10)
					canvas.SetFocus(button);
				// The player presses the primary action key for one frame.
				UnityEngine.Input.SetKey(KeyCode.Z, frame == 20);
				HostLoop.Frame(1 / 60f);
				if (frame == 1 || frame == 10 || frame == 90)
					Console.WriteLine("frame {0}: {1} sprites drawn, focus on {2}, transition {3:0.00}", frame, DrawnSprites(canvas), canvas.Focus != null ? canvas.Focus.name : "nothing", canvas.Transition.Value);
			}

			button.GetRect(out int x1, out int y1, out int x2, out int y2);
			Console.WriteLine("players: {0}, canvas {1}x{2} at scale {3}, activity {4}", GameManager.PlayerCount, canvas.targetWidth, canvas.targetHeight, GameManager.ReferenceScale, player.CurrentActivity.name);
			Console.WriteLine("button '{0}' at ({1},{2})-({3},{4})", button.name, x1, y1, x2, y2);
			HostLoop.Quit();
		}
	}
}
