/*
 * Server-side handler that binds the given port and keeps a set of rooms, each with an ID from 1
 * upward. Rooms sit both in a list for ordered ticking and in a table for lookup by ID, and one
 * lock on the list guards both. Update dispatches a queued message and then ticks every room.
 * Rooms stay until CloseRoom removes them and marks them finished.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Lunar.Core;

namespace Lunar.Multiplayer
{
    public abstract class NetworkServer : NetworkHandler
    {
        private Dictionary<uint, NetworkRoom> _matchTable = new Dictionary<uint, NetworkRoom>();
        private List<NetworkRoom> _matches = new List<NetworkRoom>();
        private uint _lastMatchID;

        public NetworkServer(PlayerInstance playerInstance, int port) : base(playerInstance, port, null)
        {
        }

        public IEnumerable<NetworkRoom> Matches
        {
            get
            {
                return _matches;
            }
        }

        protected override NetworkMessage ReceiveMessage()
        {
            // Receive overwrites this with the sender's address and port; the server's own port
            // serves as the protocol key.
            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
            var receivedBytes = Client.Receive(ref remoteEndPoint);

            return DecodeMessage(receivedBytes, Port, remoteEndPoint);
        }

        public override void Update()
        {
            base.Update();

            // The lock keeps CreateRoom and CloseRoom on another thread from changing the list in
            // the middle of the loop.
            lock (_matches)
            {
                for (int i = 0; i < _matches.Count; ++i)
                {
                    _matches[i].Update();
                }
            }
        }

        // This will simply create a match, it won't be deleted automatically
        public NetworkRoom CreateRoom()
        {
            // The ID is taken before the subclass builds the room, and the ID of a closed room is
            // not reused.
            _lastMatchID++;

            var match = CreateRoom(_lastMatchID);

            lock (_matches)
            {
                _matches.Add(match);
                _matchTable[match.ID] = match;
            }

            return match;
        }

        protected abstract NetworkRoom CreateRoom(uint ID);

        public NetworkRoom FindRoom(uint matchID)
        {
            lock (_matches)
            {
                if (_matchTable.ContainsKey(matchID))
                {
                    return _matchTable[matchID];
                }
                else
                {
                    return null;
                }
            }
        }

        // This will close the match removing it from the server
        public bool CloseRoom(NetworkRoom match)
        {
            if (match == null)
            {
                return false;
            }

            lock (_matches)
            {
                _matches.Remove(match);
                _matchTable.Remove(match.ID);
            }
            // Finish runs after removal, so the room is no longer ticked; a room this server does
            // not hold is still marked finished, and the method still returns true.
            match.Finish();

            return true;
        }

        public bool AddPlayerToRoom(NetworkRoom room, IPEndPoint endpoint)
        {
            return true;
        }
    }
}
