// Stand-in for the host's INetworkHardwareDiscovery: a source of network hardware for the host's
// "add hardware" list.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface INetworkHardwareDiscovery
    {
        /// <summary>Gets the hardware found passively, kept current while subscribed.</summary>
        ObservableCollection<AvailableHardwareInfo> DiscoveredHardware { get; }

        bool SupportsAddToRemoteSystems { get; }

        Task<IEnumerable<IProcess>> AddHardwareToSystemAsync(string persistentSystemId, IEnumerable<AvailableHardwareInfo> hardware, string userName, string password);

        bool CanForgetHardware(AvailableHardwareInfo hardware);

        Task ForgetHardwareAsync(AvailableHardwareInfo hardware);

        /// <summary>Looks for hardware at the address with the credentials.</summary>
        Task<IEnumerable<AvailableHardwareInfo>> GetHardwareAtAddressAsync(string systemAddress, string userName, string password);

        void SubscribeToDiscoveryEvents();

        void UnsubscribeFromDiscoveryEvents();
    }
}
