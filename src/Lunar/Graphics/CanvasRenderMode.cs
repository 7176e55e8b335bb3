namespace Lunar.Graphics
{
	/// <summary>
	/// Whether a canvas draws sprites only, or a 3D scene under them.
	/// </summary>
	public enum CanvasRenderMode
	{
		Render2D,
		Render3D
	}
}
