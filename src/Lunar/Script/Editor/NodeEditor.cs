using UnityEngine;

namespace Lunar.Script.Editor {
	/// <summary>
	/// Stand-in for the node editor window, which is not part of this build: its canvas is neither
	/// panned nor zoomed, so canvas and screen coordinates are the same.
	/// </summary>
	public static class NodeEditor {
		public static Rect CanvasGUIToScreenRect (Rect rect) {
			return rect;
		}
	}
}
