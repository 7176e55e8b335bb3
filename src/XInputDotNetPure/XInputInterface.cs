/*
 * Gamepad button state and player index one to four.
 */
namespace XInputDotNetPure
{
    public enum ButtonState
    {
        Pressed, Released
    }

    public enum PlayerIndex
    {
        One, Two, Three, Four
    }
}
