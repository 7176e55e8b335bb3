/*
 * A process-wide table maps each pair of port and opcode to a message type, and CreateMessage
 * builds a fresh instance of that type for each received opcode.
 */
using System.Collections.Generic;
using System;

namespace Lunar.Multiplayer
{
    public static class NetworkProtocol
    {
        private static Dictionary<NetworkMessageEntry, Type> _protocolEntries = new Dictionary<NetworkMessageEntry, Type>();

        public static void RegisterMessage(int port, Enum opcode, Type type)
        {
            RegisterMessage(port, Convert.ToUInt16(opcode), type);
        }

        public static void RegisterMessage(int port, ushort opcode, Type type)
        {
            NetworkMessageEntry entry = new NetworkMessageEntry(port, opcode);
            // Registering the same pair again replaces the earlier type.
            _protocolEntries[entry] = type;
        }

        public static NetworkMessage CreateMessage(int port, ushort opcode)
        {
            NetworkMessageEntry entry = new NetworkMessageEntry(port, opcode);
            if (_protocolEntries.ContainsKey(entry))
            {
                var type = _protocolEntries[entry];
                // Activator.CreateInstance needs the type to have a public parameterless
                // constructor; a pair that was never registered gives null instead.
                return (NetworkMessage) Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
        }
    }
}
