/*
 * Bit flags for a player's input methods that can be combined, e.g. WASD | Mouse gives 0x05.
 */
using System;

namespace Lunar.Input
{
    [Flags]
    public enum PlayerInputMethod
    {
        None = 0x00,
        WASD = 0x01,
        Arrow_Keys = 0x02,
        Mouse = 0x04,
        Gamepad_1 = 0x08,
        Gamepad_2 = 0x10,
        Gamepad_3 = 0x20,
        Gamepad_4 = 0x40
    }
}
