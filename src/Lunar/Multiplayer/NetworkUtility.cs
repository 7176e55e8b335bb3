/*
 * Resolves a host name through DNS and returns its first IPv4 address, or null when the name has
 * none.
 */
using System.Net;
using System.Net.Sockets;

namespace Lunar.Multiplayer
{
    public static class NetworkUtility
    {
        public static IPAddress AddressFromName(string hostName)
        {
            // Dns.GetHostEntry throws SocketException for a name it cannot resolve, so that case
            // never reaches the null return.
            var ipHostInfo = Dns.GetHostEntry(hostName);
            IPAddress ret = null;

            if (ipHostInfo.AddressList.Length > 0)
            {
                for (int i = 0; i < ipHostInfo.AddressList.Length; ++i)
                {
                    if (ipHostInfo.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        ret = ipHostInfo.AddressList[i];
                        break;
                    }
                }
            }
            return ret;
        }
    }
}
