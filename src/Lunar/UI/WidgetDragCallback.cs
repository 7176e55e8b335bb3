namespace Lunar.UI
{
	/// <summary>
	/// Called while a widget is dragged, with the touch where the drag began and where it is now.
	/// </summary>
	public delegate void WidgetDragCallback(int startX, int startY, int curX, int curY);
}
