/*
 * Node sides numbered Left 4 down to Bottom 1; none is zero.
 */
namespace Lunar.Script.Runtime
{
    public enum NodeSide
    {
        Left = 4,
        Top = 3,
        Right = 2,
        Bottom = 1
    }
}
