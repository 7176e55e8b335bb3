/*
 * Kinds of music generator: lead, arpeggio, bassline, percussion and chord.
 */
namespace Lunar.Music
{
    public enum GeneratorKind
    {
        Lead,
        Arpeggio,
        Bassline,
        Percussion,
        Chord
    }
}
