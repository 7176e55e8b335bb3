/*
 * Callback type that handles a network message and returns a bool, plus server error codes.
 */
namespace Lunar.Multiplayer
{
    public delegate bool NetworkDelegate(NetworkHandler handler, NetworkMessage msg);

    public enum ServerError
    {
        None,
        MatchInvalid,
        MatchError,
        DataError
    }
}
