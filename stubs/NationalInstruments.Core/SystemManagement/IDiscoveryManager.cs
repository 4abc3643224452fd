// Stand-in for the host's IDiscoveryManager: the host's discovery of systems.
using System.Threading.Tasks;

namespace NationalInstruments.SystemManagement
{
    public interface IDiscoveryManager
    {
        /// <summary>Discovers the given system again, so its published state is current.</summary>
        Task RefreshSystemAsync(string persistentSystemId);
    }
}
