/*
 * What a connection carries: flow, or a number, string, bool, coords, object or collection.
 */
namespace Lunar.Script.Runtime
{
    public enum ConnectionKind
    {
		Flow,
		Number,
		String,
		Bool,
		Coords,
		Object,
		Collection
    }
}
