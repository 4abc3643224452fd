// Stand-in for the host's ISystemsManager: the client of this computer's systems-management service.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NationalInstruments.SystemsManagement
{
    public interface ISystemsManager
    {
        event EventHandler<MinionUpdatedEventArgs> MinionUpdated;

        event EventHandler<DiscoveredSystemsChangedEventArgs> DiscoveredSystemsChanged;

        event EventHandler<UnregistrationEventArgs> UnregistrationCompleted;

        Task<IEnumerable<Minion>> GetMinionsAsync();

        /// <summary>Gets the minion, or null when no minion has the id.</summary>
        Task<Minion> GetMinionAsync(string minionId);

        Task<IEnumerable<DiscoveredSystem>> GetDiscoveredSystemsAsync();

        Task<DiscoveredSystem> GetSystemInformationAsync(SystemCredentials systemCredentials);

        Task<string> RegisterMinionAsync(SystemCredentials systemCredentials);

        Task UnregisterMinionAsync(string minionId, bool force);

        /// <summary>Runs the functions as one job; null when the job timed out.</summary>
        Task<IEnumerable<Function>> ExecuteJobAsync(string minionId, IEnumerable<IFunctionRequest> requests, JobOptions options);

        Task<Function> ExecuteJobAsync(string minionId, IFunctionRequest request, JobOptions options);
    }
}
