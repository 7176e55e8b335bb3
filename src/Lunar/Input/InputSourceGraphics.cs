/*
 * Chooses between two controller graphics sets, Xbox360 and PS4.
 */
namespace Lunar.Input
{
    public enum InputSourceGraphics
    {
        Xbox360,
        PS4
    }
}
