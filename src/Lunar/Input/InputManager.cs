namespace Lunar.Input
{
	/// <summary>
	/// A stand-in for the input-device manager of the game's host: there are no device drivers
	/// here, only UnityEngine.Input, so one device stands for the keyboard and all settings are
	/// only kept. GameManager calls Setup, Update and Reset as the scene would.
	/// </summary>
	public static class InputManager
	{
		public static bool InvertYAxis;
		public static bool EnableXInput;
		public static uint XInputUpdateRate;
		public static uint XInputBufferSize;
		public static bool EnableICade;

		private static InputDevice _activeDevice;
		private static bool _isSetup;

		/// <summary>
		/// The device of the last input; never null.
		/// </summary>
		public static InputDevice ActiveDevice
		{
			get
			{
				if (_activeDevice == null)
					_activeDevice = new InputDevice();
				return _activeDevice;
			}
		}

		public static bool SetupInternal()
		{
			if (_isSetup)
				return false;
			_isSetup = true;
			return true;
		}

		/// <summary>
		/// UnityEngine.Input keeps the key states, so there is nothing to poll.
		/// </summary>
		public static void UpdateInternal() {}

		public static void ResetInternal()
		{
			_activeDevice = null;
			_isSetup = false;
		}

		public static void OnApplicationFocus(bool focusState) {}

		public static void OnApplicationPause(bool pauseState) {}

		public static void OnApplicationQuit()
		{
			ResetInternal();
		}
	}

	/// <summary>
	/// A stand-in input device over UnityEngine.Input; Vibrate does nothing.
	/// </summary>
	public class InputDevice
	{
		public void Vibrate(float intensity) {}
	}
}
