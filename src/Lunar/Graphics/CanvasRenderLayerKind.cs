namespace Lunar.Graphics
{
	/// <summary>
	/// Output layer of a canvas; each has its own sprite buffer and the shader "Sprites/&lt;name&gt;".
	/// Color is 0, the layer of fragments that never set one.
	/// </summary>
	public enum CanvasRenderLayerKind
	{
		Color = 0,
		Shadow
	}
}
