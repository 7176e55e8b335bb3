/*
 * Field-level marker attributes that share the abstract base below. Most carry no data. The rest
 * record a single setting: an enum type plus a minimum for dictionaries, default text, a singular
 * or plural name, or an enum type for permissions.
 */
using System;

namespace Lunar.Database.Generator {
	/// <summary>
	/// Base for field-level markers used when generating model classes; multiple markers per
	/// field are allowed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, 
		Inherited = true, 
		AllowMultiple = true)]
	public abstract class LunarValueAttribute : Attribute {
		protected LunarValueAttribute () {}
	}

	public class LunarLinkAttribute : LunarValueAttribute {
		public LunarLinkAttribute () {}
	}

	public class LunarSearchableAttribute : LunarValueAttribute {
		public LunarSearchableAttribute () {}
	}

	public class LunarDictionaryAttribute : LunarValueAttribute {
        /// <summary>
        /// Stored exactly as given to the constructor, with no check against EnumType.
        /// </summary>
        public int minValue;
		public LunarDictionaryAttribute (Type enumType, int minValue)
        {
			this.EnumType = enumType;
            this.minValue = minValue;
		}
		public Type EnumType
        {
            get;
            set;
        }
	}

	public class LunarDefaultAttribute : LunarValueAttribute {
		/// <summary>
		/// The default is kept as text whatever the field's type.
		/// </summary>
		public string value;
		public LunarDefaultAttribute (string value)
        {
            this.value = value;
		}
	}

	public class LunarSingularAttribute : LunarValueAttribute {
		public string name;
		public LunarSingularAttribute (string name)
        {
            this.name = name;
		}
	}

	public class LunarPluralAttribute : LunarValueAttribute {
		public string name;
		public LunarPluralAttribute (string name)
        {
            this.name = name;
		}
	}

	public class LunarProtectedAttribute : LunarValueAttribute {
		public LunarProtectedAttribute () {}
	}

    public class LunarNullableAttribute : LunarValueAttribute
    {
        public LunarNullableAttribute() { }
    }

	public class LunarPermissionAttribute : LunarValueAttribute {
		public LunarPermissionAttribute (Type enumType)
		{
			this.EnumType = enumType;
		}
		public Type EnumType
		{
			get;
			set;
		}
	}
}
