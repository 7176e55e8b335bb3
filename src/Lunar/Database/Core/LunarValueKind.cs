namespace Lunar.Database.Core
{
	/// <summary>
	/// The kind of value a LunarNode holds; saved as one byte, so renumbering breaks stored data.
	/// </summary>
	public enum LunarValueKind : byte
	{
		None = 0,
		Bool,
		Int,
		Timestamp,
		String,
		Link,
		File
	}
}
