// Stand-in for the host's native network helpers: finds the address of this computer that a target
// reaches, by asking the operating system which local address routes to the target.
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace NationalInstruments.ExecutiveSystemFacade
{
    public static class NativeMethods
    {
        private const int ErrorHostNotFound = unchecked((int)0x80004005);

        /// <summary>
        /// Gives the local address that routes to the target; returns 0, or a negative error code
        /// when the target address cannot be resolved or routed to.
        /// </summary>
        public static int mxrcIsOnSameSubnetAsHost(string targetAddress, out string hostAddress)
        {
            hostAddress = null;
            try
            {
                var target = IPAddress.TryParse(targetAddress, out var address) ? address : Dns.GetHostAddresses(targetAddress).First();
                using var socket = new Socket(target.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                socket.Connect(target, 9);
                hostAddress = ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
                return 0;
            }
            catch (SocketException exception)
            {
                return exception.HResult < 0 ? exception.HResult : ErrorHostNotFound;
            }
        }
    }
}
