namespace Lunar.Database.Generator {
	/// <summary>
	/// Holds no members.
	/// </summary>
	public class File {
		public File() {
		}
	}
}
