using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// Abstracts anything related to a minion manager.
    /// </summary>
    internal interface IMinionManager
    {
        /// <summary>
        /// Gets the ISystemsManager for this instance.
        /// </summary>
        ISystemsManager SystemsManager { get; }

        /// <summary>
        /// An event triggered when a registered minion is updated. An example update could be when the
        /// management states or error states change.
        /// </summary>
        event EventHandler<MinionUpdatedEventArgs> MinionUpdated;

        /// <summary>
        /// An event triggered when the discovered systems has changed.
        /// </summary>
        event EventHandler<DiscoveredSystemsChangedEventArgs> DiscoveredSystemsChanged;

        /// <summary>
        /// An event triggered when an unregistration process completes.
        /// </summary>
        event EventHandler<UnregistrationEventArgs> UnregistrationCompleted;

        /// <summary>
        /// Gets a list of all of the minions currently registered.
        /// </summary>
        /// <returns>An IEnumerable of Minions.</returns>
        Task<IEnumerable<Minion>> GetMinionsAsync();

        /// <summary>
        /// Gets a specific minion based on the minionId.
        /// </summary>
        /// <param name="minionId">The ID of the minion to get.</param>
        /// <returns>The requested minion.</returns>
        Task<Minion> GetMinionAsync(string minionId);

        /// <summary>
        /// Gets a collection of all the discovered systems. The discovered systems are the set of all systems (minion and non-minion) on the network that the minion master
        /// has knowledge of.
        /// </summary>
        /// <returns>The discovered systems.</returns>
        Task<IEnumerable<DiscoveredSystem>> GetDiscoveredSystemsAsync();

        /// <summary>
        /// Registers the specified target as a minion.
        /// </summary>
        /// <param name="systemCredentials">The credentials used to connect to the specified system.</param>
        /// <returns>The id of the new minion.</returns>
        Task<string> RegisterMinionAsync(SystemCredentials systemCredentials);

        /// <summary>
        /// Obtains system information about a target system.
        /// </summary>
        /// <param name="systemCredentials">The credentials used to connect to the specified system.</param>
        /// <returns>The system information.</returns>
        Task<DiscoveredSystem> GetSystemInformationAsync(SystemCredentials systemCredentials);

        /// <summary>
        /// Unregisters the minion, returning it back to non-minion status.
        /// </summary>
        /// <param name="minionId">The ID of the minion to unregister.</param>
        /// <param name="force">Force unregister the minion. This call will return before the minion is actually unregistered.
        /// If it does not succeeed after a period of time, the minion manager will give up and delete the minion from the registry.</param>
        Task UnregisterMinionAsync(string minionId, bool force);

        /// <summary>
        /// Defines an asynchronous observer for the IMinionManager.
        /// </summary>
        /// <param name="observer">The observer that waits for the minion manager events.</param>
        /// <returns>The Disposable to remove the observer.</returns>
        IDisposable AddAsyncObserver(IMinionManagerAsyncObserver observer);
    }
}
