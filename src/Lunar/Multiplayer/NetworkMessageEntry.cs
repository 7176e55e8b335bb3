using System;

namespace Lunar.Multiplayer
{
    /// <summary>
    /// Key of the NetworkProtocol table: a message type is registered per local port and opcode.
    /// </summary>
    public struct NetworkMessageEntry : IEquatable<NetworkMessageEntry>
    {
        public readonly int port;
        public readonly ushort opcode;

        public NetworkMessageEntry(int port, ushort opcode)
        {
            this.port = port;
            this.opcode = opcode;
        }

        public bool Equals(NetworkMessageEntry other)
        {
            return port == other.port && opcode == other.opcode;
        }

        public override bool Equals(object obj)
        {
            return obj is NetworkMessageEntry && Equals((NetworkMessageEntry)obj);
        }

        public override int GetHashCode()
        {
            return (port << 16) ^ opcode;
        }
    }
}
