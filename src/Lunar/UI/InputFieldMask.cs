/*
 * Masks for an input field: none, password or number.
 */
namespace Lunar.UI
{
    public enum InputFieldMask
    {
		None,
		Password,
		Number
    }
}
