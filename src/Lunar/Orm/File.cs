/*
 * Empty class marked with LunarPrimitiveAttribute, holding no data of its own.
 */
using Lunar.Database.Generator;

namespace Lunar.Orm {
	[LunarPrimitive]
	public class File {
		public File() {
		}
	}
}
