// Stand-in for the host's IRemoteSystemsManager: the list of remote systems and their registration.
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystemsManager
    {
        /// <summary>Gets the systems, kept current by the manager.</summary>
        ObservableCollection<IRemoteSystem> RemoteSystems { get; }

        Task<RemoteSystemsManagerState> InitializeIfNeededAsync();

        Task<RemoteSystemsManagerState> InitializeIfNeededAsync(bool reinitializeIfFailed);

        Task<IRemoteSystem> RegisterSystemAsync(
            string systemAddress,
            string userName,
            string password,
            object context = null,
            Func<IRemoteSystem, object, Task<bool>> shouldRegisterFunction = null);

        Task UnregisterSystemAsync(string persistentSystemId);

        Task UnregisterSystemAsync(IRemoteSystem system);

        Task<IRemoteSystem> PingSystemAsync(string systemAddress, string userName, string password);
    }
}
