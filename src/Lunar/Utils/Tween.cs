/*
 * Tween callback phase, start or finish, and the parameterless tween callback type.
 */
namespace Lunar.Utils
{
    public enum TweenCallbackPhase
    {
        Start, Finish
    }

    public delegate void TweenCallback();
}
