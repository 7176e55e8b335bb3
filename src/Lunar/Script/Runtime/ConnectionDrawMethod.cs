/*
 * How a connection line is drawn: as a Bezier curve or straight.
 */
namespace Lunar.Script.Runtime
{
    public enum ConnectionDrawMethod
    {
        Bezier,
        StraightLine
    }
}
