/*
 * Flags selecting pixel channels; Default is 0, and Hue | Alpha gives 0x05.
 */
using System;

namespace Lunar.Sprites
{
    [Flags]
    public enum SpritePixelMask
    {
        Default = 0,
        Hue     = 0x01,
        Shade   = 0x02,
        Alpha   = 0x04,
        Height  = 0x08
    }
}
