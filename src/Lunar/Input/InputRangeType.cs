/*
 * Names the value ranges an input reading can span, from bounded to unbounded.
 */
namespace Lunar.Input
{
    public enum InputRangeType
    {
        None,
        MinusOneToOne,
        ZeroToOne,
        ZeroToMinusOne,
        ZeroToNegativeInfinity,
        ZeroToPositiveInfinity,
        Everything
    }
}
