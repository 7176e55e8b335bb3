/*
 * Holds one match: players keyed by IDs the room hands out, an optional spatial grid set by
 * subclasses, and a throttled tick. Joins, leaves and shared messages are relayed to the other
 * players through each player's SendMessage, which goes out over the room's handler. Subclasses
 * supply the per-tick logic and the message that describes one player to the others.
 */
using System.Collections.Generic;
using Lunar.Core;
using Lunar.Utils;

namespace Lunar.Multiplayer
{
    public abstract class NetworkRoom
    {
        private bool _active;
        private uint _ID;
        private Dictionary<uint, NetworkPlayer> _players = new Dictionary<uint, NetworkPlayer>();
        private NetworkHandler _handler;
        private SpatialGrid _grid;
        private Mode _mode;
        /// <summary>
        /// IDs start at 1 and are not reused within a room, even after RemovePlayer.
        /// </summary>
        private uint _lastID;
        /// <summary>
        /// Starts at 0, so the first tick runs once TimeUtils.time reaches 0.03.
        /// </summary>
        private float _lastTime;

        public NetworkRoom(NetworkHandler handler, Mode mode, uint ID)
        {
            _handler = handler;
            _mode = mode;
            _active = true;
            _ID = ID;
            _lastID = 0;
        }

        public bool Active
        {
            get
            {
                return _active;
            }
        }

        public uint ID
        {
            get
            {
                return _ID;
            }
        }

        public NetworkHandler Handler
        {
            get
            {
                return _handler;
            }
        }

        public SpatialGrid Grid
        {
            get
            {
                return _grid;
            }
        }

        public IEnumerable<NetworkPlayer> Players
        {
            get
            {
                // Returns the dictionary's live value collection, so later adds and removes show
                // through it.
                return _players.Values;
            }
        }

        public int playerCount
        {
            get
            {
                return _players.Count;
            }
        }

        public void Update()
        {
            float now = TimeUtils.time;
            float deltaTime = now - _lastTime;

            // Caps ticks at about 33 per second and passes the real elapsed time: with the last
            // tick at 1.00, a call at 1.02 does nothing and a call at 1.05 runs Update(0.05).
            if (deltaTime >= 0.03f)
            {
                Update(deltaTime);
                _lastTime = TimeUtils.time;
            }
        }

        public abstract void Update(float deltaTime);

        public void Finish()
        {
            // Only clears Active; the players and the grid stay as they are.
            _active = false;
        }

        protected void SetGrid(SpatialGrid grid)
        {
            _grid = grid;
        }

        public NetworkPlayer FindPlayer(uint ID)
        {
            if (_players.ContainsKey(ID))
            {
                return _players[ID];
            }
            else
            {
                return null;
            }
        }

        public abstract NetworkMessage CreatePlayerInfoMessage(NetworkPlayer player);

        public bool AddPlayer(NetworkPlayer player)
        {
            player.ID = ++_lastID;
            // room is set before any send, because NetworkPlayer.SendMessage goes through
            // room.Handler.
            player.room = this;

            var msg = CreatePlayerInfoMessage(player);

            // Send to everyone else
            foreach (var other in _players.Values)
            {
                // Each existing player learns of the newcomer and the newcomer learns of each of
                // them: when player 3 joins players 1 and 2, player 3 gets their two info messages
                // and each of them gets player 3's.
                other.SendMessage(msg);
                var otherMsg = CreatePlayerInfoMessage(other);
                player.SendMessage(otherMsg);
            }

            // Added only after the loop, so the newcomer is never sent its own info.
            _players[player.ID] = player;
            return true;
        }

        public bool RemovePlayer(uint ID, NetworkMessage msg)
        {
            if (!_players.ContainsKey(ID))
            {
                return false;
            }

            // Removed before the broadcast, so the leaving player does not get the message.
            _players.Remove(ID);

            // Broadcast the removal
            foreach (var other in _players.Values)
            {
                other.SendMessage(msg);
            }

            return true;
        }

        public bool ShareMessage(uint ID, NetworkMessage msg)
        {
            // An unknown sender ID sends nothing and returns false.
            if (!_players.ContainsKey(ID))
            {
                return false;
            }

            var player = _players[ID];

            // Broadcast to everyone else
            foreach (var other in _players.Values)
            {
                // The sender is skipped by reference, so it never gets its own message back.
                if (other == player)
                {
                    continue;
                }
                other.SendMessage(msg);
            }

            return true;
        }

        public enum Mode
        {
            Offline,
            Server,
            Client
        }
    }
}
