// Stand-in for the host's ISuppressRemoteSystemStateChange: holds a system's shown state while it restarts.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.SystemManagement
{
    public interface ISuppressRemoteSystemStateChange
    {
        /// <summary>Keeps the system's shown state until the result is disposed; null if it is not registered.</summary>
        IDisposable SuppressStateChangesForSystem(string persistentSystemId);

        /// <summary>Waits until the system is connected again.</summary>
        Task WaitUntilSystemConnectedAsync(string persistentSystemId, CancellationToken token);
    }
}
