using Lunar.Database.Generator;

namespace Lunar.Orm {
	/// <summary>
	/// Schema field type for an image; the generator stores it in a LunarBlob node.
	/// </summary>
	[LunarPrimitive]
	public class Bitmap {
	}
}
