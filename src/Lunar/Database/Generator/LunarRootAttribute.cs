/*
 * Class-level marker attributes that all derive from the abstract LunarRootAttribute, which allows
 * several per class. LunarTreeAttribute alone restricts itself to one per class. The others
 * declare no usage of their own and take the base's through inheritance, since AttributeUsage is
 * itself inherited.
 */
using System;

namespace Lunar.Database.Generator {
	[AttributeUsage(AttributeTargets.Class, 
		Inherited = true, 
		AllowMultiple = true)]
	public abstract class LunarRootAttribute : Attribute {
		protected LunarRootAttribute () {}
	}

	[AttributeUsage(AttributeTargets.Class, 
		Inherited = true, 
		AllowMultiple = false)]
	public class LunarTreeAttribute : LunarRootAttribute {
		public LunarTreeAttribute () {}
	}

	public class LunarZoneAttribute : LunarRootAttribute {
		public LunarZoneAttribute () {}
	}

	public class LunarPositionalAttribute : LunarRootAttribute {
		public LunarPositionalAttribute () {}
	}

	public class LunarPartialAttribute : LunarRootAttribute {
		public LunarPartialAttribute () {}
	}

	public class LunarUserAttribute : LunarRootAttribute {
		public LunarUserAttribute () {}
	}

	public class LunarHistoryAttribute : LunarRootAttribute {
		public LunarHistoryAttribute () {}
	}
}
