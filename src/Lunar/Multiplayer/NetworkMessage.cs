/*
 * Base for every message type: a sender endpoint filled in on receipt, plus the opcode and the
 * binary read and write hooks that NetworkHandler calls.
 */
using System.IO;
using System.Net;

namespace Lunar.Multiplayer
{
    public abstract class NetworkMessage
    {
        public IPEndPoint endPoint;

        protected NetworkMessage()
        {
        }

        public abstract void Serialize(BinaryWriter writer);

        public abstract void Unserialize(BinaryReader reader);

        public abstract ushort GetOpcode();
    }
}
