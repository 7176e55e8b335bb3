/*
 * Keyboard key set flags: Letters 1, Symbols 2, Numbers 4, so Letters | Numbers is 5.
 */
using System;

namespace Lunar.UI
{
    [Flags]
    public enum UIKeyboardSet
    {
		None,
		Letters,
		Symbols,
		Numbers = 4
	}
}
