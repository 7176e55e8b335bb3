using UnityEngine;

namespace Lunar.Graphics
{
	/// <summary>
	/// Sets extra values on the composer's output material after the standard ones.
	/// </summary>
	public delegate void GraphicsOutputShaderDelegate(Material material);
}
