/*
 * Maps each player to two adjacent layer numbers from 8 up, 2D first, then 3D.
 */
namespace Lunar.UI {
	using UnityEngine;

	public class LayerSystem {
		public enum CameraLayerKind {
			Camera2D,
			Camera3D
		}

		public static int GetLayerForPlayer(int playerID, CameraLayerKind kind) {
			return 8 + (playerID * 2) + (int)kind;
		}
	}
}
