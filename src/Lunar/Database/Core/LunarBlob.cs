namespace Lunar.Database.Core
{
	/// <summary>
	/// Raw bytes held by a File node (a file or a bitmap of a schema).
	/// </summary>
	public class LunarBlob
	{
		public byte[] data;

		public LunarBlob(byte[] data)
		{
			this.data = data;
		}
	}
}
