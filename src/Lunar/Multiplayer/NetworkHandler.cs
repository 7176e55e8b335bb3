/*
 * Wraps one UDP socket as a message channel for either side of a connection: given a host name it
 * connects to that host at the given port, and without one it binds that port itself. A thread
 * started by the constructor blocks in the subclass's ReceiveMessage, which turns datagrams into
 * NetworkMessage objects through DecodeMessage, and puts them on a locked queue. The game thread
 * calls Update to take a queued message and run the callback registered for its opcode.
 * SendMessage writes the opcode and then the message body, the same layout DecodeMessage reads
 * back.
 */
using System;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;

namespace Lunar.Multiplayer
{
    public abstract class NetworkHandler
    {
        private Core.PlayerInstance _playerInstance;
        private int _port;
        private UdpClient _client;
        private bool _active;
        /// <summary>
        /// Filled by the receive thread and drained by Update on the game thread; every access
        /// locks it.
        /// </summary>
        private Queue<NetworkMessage> _queue = new Queue<NetworkMessage>();
        /// <summary>
        /// Holds one callback per opcode; a second RegisterCallback for the same opcode replaces
        /// the first.
        /// </summary>
        private Dictionary<ushort, NetworkDelegate> _delegates = new Dictionary<ushort, NetworkDelegate>();
        /// <summary>
        /// Set only on the client side; SendMessage checks it to choose between a connected send
        /// and an addressed one.
        /// </summary>
        protected IPEndPoint _serverEndPoint;

        /// <summary>
        /// The port is the remote port when serverHost is given and the locally bound port
        /// otherwise; NetworkServer also passes it to DecodeMessage as the key for NetworkProtocol
        /// lookups.
        /// </summary>
        public NetworkHandler(Core.PlayerInstance playerInstance, int port, string serverHost)
        {
            _active = true;
            _playerInstance = playerInstance;
            _port = port;

            if (serverHost != null)
            {
                // This is a client
                var serverIp = NetworkUtility.AddressFromName(serverHost);
                // A host with no IPv4 address fails here, as an unknown one does in
                // AddressFromName, before a receive thread starts without a socket.
                if (serverIp != null)
                {
                    _serverEndPoint = new IPEndPoint(serverIp, port);

                    _client = new UdpClient();
                    _client.Connect(_serverEndPoint);
                }
                else
                {
                    throw new SocketException((int)SocketError.AddressFamilyNotSupported);
                }
            }
            else
            {
                // This is a server
                _client = new UdpClient(port);
            }
            
            // The thread starts last, once _client exists, because ReceiveMessage reads from the
            // socket right away.
            var thread = new Thread(WaitForMessage);
            thread.Start();
        }

        public Core.PlayerInstance playerInstance
        {
            get
            {
                return _playerInstance;
            }
        }

        public int Port
        {
            get
            {
                return _port;
            }
        }

        public UdpClient Client
        {
            get
            {
                return _client;
            }
        }

        public bool Active
        {
            get
            {
                return _active;
            }
        }

        /// <summary>
        /// Runs on the receive thread; Close disposes the socket under the blocked Receive, which
        /// throws or returns an empty datagram, and ends the loop.
        /// </summary>
        private void WaitForMessage()
        {
            do
            {
                NetworkMessage msg;
                try
                {
                    msg = ReceiveMessage();
                }
                catch (Exception) when (!_active)
                {
                    break;
                }
                // DecodeMessage yields null for short, unknown or unreadable datagrams, and those
                // are dropped here.
                if (msg != null)
                {
                    lock (_queue)
                    {
                        _queue.Enqueue(msg);
                    }
                }
            } while (_active);
        }

        /// <summary>
        /// Clears the flag, then closes the socket, so the receive thread ends.
        /// </summary>
        public void Close()
        {
            _active = false;
            _client.Close();
        }

        public void InvokeCallback(ushort opcode, NetworkMessage msg)
        {
            // A message whose opcode has no callback is dropped without any log.
            if (_delegates.ContainsKey(opcode))
            {
                // If it returns false, it means the callback wants to be unregistered
                if (!_delegates[opcode](this, msg))
                {
                    _delegates.Remove(opcode);
                }
            }
        }

        // Called every frame
        public virtual void Update()
        {
            lock (_queue)
            {
                // Handles at most one message per call, so a burst of five datagrams takes five
                // calls to dispatch; the callback runs while the queue lock is held, so the
                // receive thread waits to enqueue until it returns.
                if (_queue.Count > 0)
                {
                    var msg = _queue.Dequeue();
                    ushort opcode = msg.GetOpcode();
                    InvokeCallback(opcode, msg);
                }
            }

        }

        /// <summary>
        /// Convert.ToUInt16 throws OverflowException for an enum value outside 0 to 65535.
        /// </summary>
        public void RegisterCallback(Enum opcode, NetworkDelegate callback)
        {
            // Automatically converts the enum to short
            RegisterCallback(Convert.ToUInt16(opcode), callback);
        }

        public void RegisterCallback(ushort opcode, NetworkDelegate callback)
        {
            _delegates[opcode] = callback;
        }

        public void SendMessage(NetworkMessage msg, IPEndPoint endpoint)
        {
            // Server-side callers must pass an endpoint, because _serverEndPoint stays null there.
            if (endpoint == null)
            {
                endpoint = _serverEndPoint;
            }

            Utils.Log.Write(Utils.LogKind.Info, "Sending " + msg.GetType().Name + " to " + endpoint.Address + " port: " + endpoint.Port);

            using (var stream = new MemoryStream(128))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    // Wire layout: the opcode as two little-endian bytes, then whatever Serialize
                    // writes.
                    writer.Write(msg.GetOpcode());
                    msg.Serialize(writer);
                    writer.Flush();

                    byte[] data = stream.ToArray();

                    // A client's socket is connected, so a client sends to the server whatever
                    // endpoint was given; only a server addresses each datagram.
                    if (_serverEndPoint != null)
                    {
                        Client.Send(data, data.Length);
                    }
                    else
                    {
                        Client.Send(data, data.Length, endpoint);
                    }
                }
            }
        }

        protected NetworkMessage DecodeMessage(byte[] data, int port, IPEndPoint endpoint)
        {
            NetworkMessage msg;

            // A closing handler decodes nothing: its last receive is the socket closing.
            if (!_active)
            {
                return null;
            }

            // Two bytes is the smallest datagram that can hold an opcode, so a one-byte datagram
            // is logged and discarded.
            if (data == null || data.Length < sizeof(ushort))
            {
                Utils.Log.Write(Utils.LogKind.Error, "Could not decode message of invalid size at port: " + port);
                return null;
            }

            try
            {
                using (var stream = new MemoryStream(data))
                {
                    using (var reader = new BinaryReader(stream))
                    {
                        ushort opcode = reader.ReadUInt16();
                        // The type is chosen by the pair of port and opcode, so the same opcode
                        // can mean different messages on different ports.
                        msg = NetworkProtocol.CreateMessage(port, opcode);
                        if (msg != null)
                        {
                            msg.Unserialize(reader);
                            // The sender's endpoint travels with the message so callbacks can
                            // reply to it.
                            msg.endPoint = endpoint;

                            Utils.Log.Write(Utils.LogKind.Info, "Received " + msg.GetType().Name + " from " + endpoint.Address + " port: " + endpoint.Port);
                        }
                        else
                        {
                            Utils.Log.Write(Utils.LogKind.Error, "Could not decode message " + opcode + " at port: " + port);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A payload that Unserialize cannot read, such as a truncated one, ends here as
                // null instead of ending the receive thread.
                Utils.Log.Write(Utils.LogKind.Error, "Could not decode message from " + endpoint.Address + " at port: " + port + ": " + e.Message);
                msg = null;
            }

            return msg;
        }

        protected abstract NetworkMessage ReceiveMessage();
    }
}
