using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// Observer for a minion manager.
    /// </summary>
    internal interface IMinionManagerAsyncObserver
    {
        /// <summary>
        /// Handler for when a minion is updated.
        /// </summary>
        /// <param name="minionId">The id of the minion that was updated..</param>
        /// <param name="propertiesUpdated">list of updated properties</param>
        Task HandleMinionUpdatedAsync(string minionId, IReadOnlyCollection<UpdatableMinionProperty> propertiesUpdated);

        /// <summary>
        /// Handler for when the discovered system collection is updated.
        /// </summary>
        /// <param name="addedSystems">collection of systems that are discovered</param>
        /// <param name="changedSystems">collection of systems that have changed</param>
        /// <param name="removedSystems">collection of systems that are no longer discovered</param>
        Task HandleDiscoveredSystemsChangedAsync(
            IReadOnlyCollection<DiscoveredSystem> addedSystems,
            IReadOnlyCollection<DiscoveredSystem> changedSystems,
            IReadOnlyCollection<string> removedSystems);

        /// <summary>
        /// Handler for when an unregistration process completes.
        /// </summary>
        /// <param name="minionIds">The ids of the minions being unregistered.</param>
        /// <param name="statusCode">The status code that caused this event to raise. This will be success if unregistration completely successfully.</param>
        Task HandleUnregistrationCompletedAsync(IReadOnlyCollection<string> minionIds, ErrorCode statusCode);
    }
}
