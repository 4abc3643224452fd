// Stand-in for the host's DiscoveryManagerExtensions: finds the back-end services discovery keeps for a system.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemManagement
{
    public static class DiscoveryManagerExtensions
    {
        /// <summary>Gets the back-end services of type <typeparamref name="T"/> of the system.</summary>
        public static IEnumerable<T> QueryBackEndService<T>(this IDiscoveryManager discoveryManager, string persistentSystemId)
        {
            return ((DiscoveryManager)discoveryManager).GetBackEndServices(persistentSystemId).OfType<T>();
        }
    }
}
