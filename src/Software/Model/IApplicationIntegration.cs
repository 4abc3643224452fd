using System;
using System.Threading.Tasks;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Provides access to methods required to cache remote systems and coordinate between application components in the same process.
    /// </summary>
    internal interface IApplicationIntegration
    {
        /// <summary>
        /// Determines whether a system image is allowed to be used with this application.
        /// </summary>
        /// <returns>
        /// A system image filter that determines whether <see cref="ISystemImage"/> should be used with this application. 
        /// <see langword="null"/> if all ignored.
        /// </returns>
        IRemoteSystemImageFilter RemoteSystemImageFilter { get; }

        /// <summary>
        /// Gets the display name for the current application.
        /// </summary>
        string CurrentApplicationName { get; }
        
        /// <summary>
        /// Gets the display version for the current application.
        /// </summary>
        Version CurrentApplicationVersion { get; }
        
        /// <summary>
        /// Gets the persistent system ID from a set of target properties.
        /// </summary>
        /// <param name="productName"> The product name of the target being queried. </param>
        /// <param name="serialNumber"> The serial number of the target being queried. </param>
        /// <param name="minionID"> The unique minion identifier for the system. </param>
        string GetPersistentSystemId(string productName, string serialNumber, string minionID);
        
        /// <summary>
        /// Determines whether the given system is registered and connected with the remote system API.
        /// </summary>
        /// <param name="persistentSystemId"> The persistent system ID of the system to check. </param>
        bool IsSystemRegisteredAndConnected(string persistentSystemId);

        /// <summary>
        /// Registers a new system with the given system address.
        /// </summary>
        /// <param name="systemAddress"> The address of the system to use while manipulating this system. </param>
        /// <param name="userName"> The username of the system. May be <see langword="null"/> if the session is not persistent. </param>
        /// <param name="password"> The password of the system. May be <see langword="null"/> if the session is not persistent. </param>
        Task<IRemoteSystem> RegisterSystemAsync(string systemAddress, string userName, string password);

        /// <summary>
        /// Temporarily suppresses updated state change notifications for the given system instance.
        /// </summary>
        /// <param name="persistentSystemId"> The persistent system ID of the system to suppress changes from. </param>
        /// <returns> A handle that will re-enable state change notifications when disposed. </returns>
        IDisposable SuppressStateChangesForSystem(string persistentSystemId);

        /// <summary>
        /// Resolves a system's connected state by examining the discovery cache, regardless of any connected sessions.
        /// This will typically be required when creating a new session with the system.
        /// </summary>
        /// <param name="persistentSystemId"> The persistent ID of the system. </param>
        Task RefreshDiscoveredSystemAsync(string persistentSystemId);
    }
}
