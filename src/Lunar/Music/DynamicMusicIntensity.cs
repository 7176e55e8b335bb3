/*
 * Three levels of dynamic music intensity, from calm to intense.
 */
namespace Lunar.Music
{
    public enum DynamicMusicIntensity
    {
        Calm,
        Medium,
        Intense
    }
}
