/*
 * Converts a coordinate pair to screen space. Screen input passes through unchanged, world input
 * is shifted by the camera position, and any other kind logs an error and gives zero.
 */
using Lunar.Graphics;
using UnityEngine;

namespace Lunar.Core {
	public static class CoordUtils {
		public static void ConvertToScreen(
			int sourceX, int sourceY, CoordKind sourceKind, 
			GameCamera camera, out float destX, out float destY
		) {
			if(sourceKind == CoordKind.Screen) {
				destX = sourceX;
				destY = sourceY;
				return;
			} else if(sourceKind == CoordKind.World) {
				// The cast truncates toward zero after the subtraction. No pixel scaling is
				// applied here.
				destX = (int)(sourceX - camera.X);
				destY = (int)(sourceY - camera.Y);
				return;
			}
			Debug.LogError("Invalid coord conversion: " + sourceKind);
			destX = 0;
			destY = 0;
		}
	}
}
