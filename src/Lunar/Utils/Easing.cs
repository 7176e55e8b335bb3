/*
 * Easing modes and the easing curve types used for tweens.
 */
namespace Lunar.Utils
{
    public enum EaseMode
    {
        Single,
        Dual,
        Curve,
        Noise
    }

    public enum EasingType
    {
        /// <summary>
        /// Linear is 0, then nine families of four run In, Out, InOut, OutIn, from InQuad 1 to
        /// OutInBounce 36.
        /// </summary>
        Linear,

        InQuad,
        OutQuad,
        InOutQuad,
        OutInQuad,

        InCubic,
        OutCubic,
        InOutCubic,
        OutInCubic,

        InQuart,
        OutQuart,
        InOutQuart,
        OutInQuart,

        InSine,
        OutSine,
        InOutSine,
        OutInSine,

        InExpo,
        OutExpo,
        InOutExpo,
        OutInExpo,

        InCirc,
        OutCirc,
        InOutCirc,
        OutInCirc,

        InElastic,
        OutElastic,
        InOutElastic,
        OutInElastic,

        InBack,
        OutBack,
        InOutBack,
        OutInBack,

        InBounce,
        OutBounce,
        InOutBounce,
        OutInBounce,

        /// <summary>
        /// None is pinned at 38, so the value 37 is unassigned.
        /// </summary>
        None = 38
    }
}
