/*
 * Plain data record describing a named, keyed value kind, optional collection, and child schemas.
 */
using System.Collections.Generic;

namespace Lunar.Database.Core {
	public class LunarSchema {
		public string name;
		public int key;
		public LunarValueKind kind;

		public bool isCollection;

		public List<LunarSchema> children;
	}
}
