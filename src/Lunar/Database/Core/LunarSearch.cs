/*
 * LunarSearch is an empty placeholder class with no members.
 */
namespace Lunar.Database.Core
{
	public class LunarSearch
	{
	}
}
