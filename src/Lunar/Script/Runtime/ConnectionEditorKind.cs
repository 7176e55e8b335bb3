/*
 * Kind of inline editor a connection offers: none, text, toggle or list.
 */
namespace Lunar.Script.Runtime
{
    public enum ConnectionEditorKind
    {
		None,
		Text,
		Toggle,
		List
    }
}
