/*
 * Parameterless class marker; File in Lunar.Orm carries it.
 */
using System;

namespace Lunar.Database.Generator {
	public class LunarPrimitiveAttribute : Attribute  {
		public LunarPrimitiveAttribute() {
		}
	}
}
