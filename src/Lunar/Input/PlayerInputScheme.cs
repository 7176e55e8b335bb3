using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Input
{
	/// <summary>
	/// One control of a player's scheme, bound to keys of UnityEngine.Input.
	/// </summary>
	public class PlayerInputControl
	{
		private KeyCode[] _keys;

		public PlayerInputControl(params KeyCode[] keys)
		{
			_keys = keys;
		}

		/// <summary>
		/// True only in the frame in which one of the keys went down.
		/// </summary>
		public bool WasPressed
		{
			get
			{
				foreach (KeyCode key in _keys)
				{
					if (UnityEngine.Input.GetKeyDown(key))
						return true;
				}
				return false;
			}
		}
	}

	/// <summary>
	/// A local player's buttons and directions, fed from the keys of UnityEngine.Input. The keyboard
	/// methods (WASD, arrow keys) bind Z or Return to the primary action, X, C, Escape and Q to the
	/// others; gamepads are not part of the stand-in, so a gamepad-only scheme has no keys.
	/// </summary>
	public class PlayerInputScheme
	{
		public PlayerInputControl primaryAction;
		public PlayerInputControl secondaryAction;
		public PlayerInputControl tertiaryAction;
		public PlayerInputControl cancel;
		public PlayerInputControl moveUp;
		public PlayerInputControl moveDown;
		public PlayerInputControl moveLeft;
		public PlayerInputControl moveRight;

		public Dictionary<InputButtonKind, PlayerInputControl> Buttons = new Dictionary<InputButtonKind, PlayerInputControl>();

		public PlayerInputScheme(PlayerInputMethod method)
		{
			bool wasd = (method & PlayerInputMethod.WASD) != 0;
			bool arrows = (method & PlayerInputMethod.Arrow_Keys) != 0;
			bool keyboard = wasd || arrows;

			primaryAction = Bind(InputButtonKind.PrimaryAction, keyboard, KeyCode.Z, KeyCode.Return);
			secondaryAction = Bind(InputButtonKind.SecondaryAction, keyboard, KeyCode.X);
			tertiaryAction = Bind(InputButtonKind.TertiaryAction, keyboard, KeyCode.C);
			cancel = Bind(InputButtonKind.Cancel, keyboard, KeyCode.Escape);
			Bind(InputButtonKind.LeftTrigger, keyboard, KeyCode.Q);

			moveUp = Move(wasd, arrows, KeyCode.W, KeyCode.UpArrow);
			moveDown = Move(wasd, arrows, KeyCode.S, KeyCode.DownArrow);
			moveLeft = Move(wasd, arrows, KeyCode.A, KeyCode.LeftArrow);
			moveRight = Move(wasd, arrows, KeyCode.D, KeyCode.RightArrow);
		}

		private PlayerInputControl Bind(InputButtonKind kind, bool bound, params KeyCode[] keys)
		{
			PlayerInputControl control = new PlayerInputControl(bound ? keys : new KeyCode[0]);
			Buttons[kind] = control;
			return control;
		}

		private static PlayerInputControl Move(bool wasd, bool arrows, KeyCode letter, KeyCode arrow)
		{
			List<KeyCode> keys = new List<KeyCode>();
			if (wasd)
				keys.Add(letter);
			if (arrows)
				keys.Add(arrow);
			return new PlayerInputControl(keys.ToArray());
		}

		/// <summary>
		/// The layer of the "input" sprite that shows a button: the lower-cased button name, e.g.
		/// "primaryaction".
		/// </summary>
		public string GetIconForKey(InputButtonKind kind)
		{
			return kind.ToString().ToLower();
		}
	}
}
