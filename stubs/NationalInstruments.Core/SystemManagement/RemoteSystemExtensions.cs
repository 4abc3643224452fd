// Stand-in for the host's remote system extension methods.
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace NationalInstruments.SystemManagement
{
    public static class RemoteSystemExtensions
    {
        /// <summary>Gets whether the system is connected; false for null.</summary>
        public static bool IsConnected(this IRemoteSystem system)
        {
            return system != null && system.ConnectionState == RemoteSystemConnectionState.Connected;
        }

        /// <summary>Gets the addresses other than the unspecified and loopback ones, as strings.</summary>
        public static IEnumerable<string> GetValidIpAddressStrings(this IEnumerable<IPAddress> addresses)
        {
            return (addresses ?? Enumerable.Empty<IPAddress>())
                .Where(a => a != null && !IPAddress.IsLoopback(a) && !a.Equals(IPAddress.Any) && !a.Equals(IPAddress.IPv6Any))
                .Select(a => a.ToString());
        }
    }
}
