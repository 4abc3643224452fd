// Stand-in for the host's INetworkHardwareDiscovery: a source of network hardware for the host's
// "add hardware" list.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface INetworkHardwareDiscovery
    {
        /// <summary>Gets the hardware found passively, kept current while subscribed.</summary>
        ObservableCollection<AvailableHardwareInfo> DiscoveredHardware { get; }

        /// <summary>Looks for hardware at the address with the credentials.</summary>
        Task<IEnumerable<AvailableHardwareInfo>> GetHardwareAtAddressAsync(string systemAddress, string userName, string password);

        void SubscribeToDiscoveryEvents();

        void UnsubscribeFromDiscoveryEvents();
    }
}
