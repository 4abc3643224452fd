// Stand-in for the host's IRemoteSystem: a remote system as the host lists it.
using System.Collections.Generic;
using System.Net;

namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystem
    {
        string HostName { get; }

        IEnumerable<IPAddress> IPAddresses { get; }

        string UserComment { get; }

        int ProductId { get; }

        string ProductName { get; }

        string SerialNumber { get; }

        string DeviceClass { get; }

        string OperatingSystemArchitecture { get; }

        string VendorName { get; }

        RegistrationState RegistrationState { get; }

        RemoteSystemConnectionState ConnectionState { get; }

        string RegisteredMaster { get; }

        string PersistentSystemId { get; }
    }
}
