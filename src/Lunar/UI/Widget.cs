/*
 * Widget option enums for alignment, clipping, masking, expansion, events, color roles and tween
 * status.
 */
namespace Lunar.UI
{
	public enum WidgetVerticalAlign
	{
		Top,
		Center,
		Bottom
	}

	public enum WidgetHorizontalAlign
	{

		Left,
		Center,
		Right
	}

	public enum WidgetClipMode
	{
		None,
		Self,
		Parent
	}

	public enum WidgetMaskMode
	{
		None,
		Rect,
		Circle,
		Line
	}

	public enum WidgetExpandMode
	{
		None,
		Horizontal,
		Vertical
	}

	public enum WidgetEvent
	{
		Show,
		Hide,

		Enable,
		Disable,

		Change,

		Focus,
		Unfocus,
		Interact
	}

	public enum WidgetColorKind
	{
		Main,
		Text,
		Link
	}

	/// <summary>
	/// Unused is 0, so a default tween status reads as unused.
	/// </summary>
	public enum WidgetTweenStatus
	{
		Unused, Waiting, Active, Finished
	}
}
