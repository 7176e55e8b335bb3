namespace Lunar.UI
{
	/// <summary>
	/// Parameterless callback run when a model button is clicked.
	/// </summary>
	public delegate void ModelButtonClickDelegate();
}
