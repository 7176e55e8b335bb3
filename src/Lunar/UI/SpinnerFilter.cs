namespace Lunar.UI
{
	/// <summary>
	/// Callback given a spinner and a proposed int value, returning a bool.
	/// </summary>
	public delegate bool SpinnerFilter(UISpinner spinner, int newValue);
}
