/*
 * A room member with a room-assigned ID, its game entity, and the endpoint its messages are sent
 * to.
 */
using System.IO;
using System.Net;
using Lunar.Core;

namespace Lunar.Multiplayer
{
    public abstract class NetworkPlayer
    {
        public uint ID;
        private IPEndPoint _endpoint;
        public GameEntity entity;
        public NetworkRoom room;

        public NetworkPlayer(IPEndPoint endpoint)
        {
            _endpoint = endpoint;
        }

        public abstract void Serialize(BinaryWriter writer);

        public abstract void Unserialize(BinaryReader reader);

        public void SendMessage(NetworkMessage msg)
        {
            // Needs room to be set first, which NetworkRoom.AddPlayer does; the message goes out
            // through the room's handler to this player's endpoint.
            room.Handler.SendMessage(msg, _endpoint);
        }
    }
}
