using System;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Coordinates connection state changes among multiple remote system instances with the same state block.
    /// </summary>
    internal interface IRemoteSystemStateCoordinator
    {
        /// <summary>
        /// Suspends state change notifications for the given system during updates.
        /// </summary>
        /// <param name="persistentSystemId"> The persistent system ID for the system to modify. </param>
        IDisposable SuppressStateChangesForSystem(string persistentSystemId);

        /// <summary>
        /// Waits until the local process has registered an active session for the system.
        /// </summary>
        /// <param name="persistentSystemId"> The persistent system ID for the system to wait for. </param>
        /// <param name="token"> A cancellation token. </param>
        Task WaitUntilSystemConnectedAsync(string persistentSystemId, CancellationToken token);

        /// <summary>
        /// Registers an ephemeral system that may be referenced by other processes.
        /// </summary>
        /// <param name="remoteSystem"> The system to register. </param>
        /// <exception cref="ArgumentException"> Thrown if the given persistent system ID is not for an ephemeral system. </exception>
        void RegisterEphemeralSystem(IRemoteSystem remoteSystem);

        /// <summary>
        /// Notifies the coordinator that connection was lost to the given system.
        /// </summary>
        /// <param name="persistentSystemId"> The API-layer ID of the system. </param>
        Task NotifyConnectionLostAsync(string persistentSystemId);
    }
}
