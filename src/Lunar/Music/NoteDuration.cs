/*
 * Note lengths from whole down to sixty-fourth, each half the previous.
 */
using System;

namespace Lunar.Music
{
    public enum NoteDuration
	{
        Whole,
        Half,
        Quarter,
        Eight,
        Sixteen,
        ThirtyTwo,
        SixtyFour
	}
}
