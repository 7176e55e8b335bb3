/*
 * Game languages with fixed codes from 0x1 to 0x12; 0xd is unassigned and no member is zero, so
 * default(Language) names no language.
 */
namespace Lunar.Localization
{
    public enum Language
    {
        English = 0x1,
        German = 0x2,
        Spanish = 0x3,
        Portuguese = 0x4,
        French = 0x5,

        Italian = 0x6,
        Russian = 0x7,
        Korean = 0x8,
        Japanese = 0x9,
        Chinese = 0xa,

        Greek = 0xb,
        Turkish = 0xc,

        Norwegian = 0xe,
        Swedish = 0xf,
        Dutch = 0x10,
        Polish = 0x11,
        Romanian = 0x12
    }
}
