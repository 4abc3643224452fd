// Stand-in for the host's AvailableRemoteSystemInfo: a remote system the user can add. Two infos
// are equal when they describe the same system at the same address.
using System.Linq;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public class AvailableRemoteSystemInfo : AvailableHardwareInfo
    {
        public AvailableRemoteSystemInfo(IRemoteSystem remoteSystem)
        {
            RemoteSystem = remoteSystem;
        }

        public IRemoteSystem RemoteSystem { get; }

        public RegistrationState RegistrationState => RemoteSystem.RegistrationState;

        /// <summary>Gets the first address of the system, or its host name when it reports none.</summary>
        public override string NetworkConnectionAddress => RemoteSystem.IPAddresses.FirstOrDefault()?.ToString() ?? RemoteSystem.HostName;

        public override bool Equals(object obj) =>
            obj is AvailableRemoteSystemInfo other
            && other.RemoteSystem.PersistentSystemId == RemoteSystem.PersistentSystemId
            && other.NetworkConnectionAddress == NetworkConnectionAddress;

        public override int GetHashCode() => (RemoteSystem.PersistentSystemId, NetworkConnectionAddress).GetHashCode();

        public override string ToString() =>
            $"{RemoteSystem.HostName} at {NetworkConnectionAddress}: {RemoteSystem.ProductName} ({RemoteSystem.OperatingSystemArchitecture}), {RegistrationState}";
    }
}
