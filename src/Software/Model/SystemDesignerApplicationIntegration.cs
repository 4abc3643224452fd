/*
 * Exposes application services to the software model: registration and connection checks go to the
 * remote systems manager, state change suppression to the state coordinator, and refreshes to the
 * discovery manager. It is exported for MEF as a shared part, so a container hands the same
 * instance to every importer of IApplicationIntegration. The image filter import allows a default,
 * so RemoteSystemImageFilter is null when no filter is exported.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    [System.ComponentModel.Composition.Export(typeof(IApplicationIntegration))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    internal sealed class SystemDesignerApplicationIntegration : IApplicationIntegration
    {
        private readonly IRemoteSystemsManager _remoteSystemsManager;
        private readonly IRemoteSystemStateCoordinator _connectionStateCoordinator;
        private readonly IDiscoveryManager _discoveryManager;

        [System.ComponentModel.Composition.ImportingConstructor]
        public SystemDesignerApplicationIntegration(
            IApplicationFeatureSet applicationFeatureSet,
            IRemoteSystemsManager remoteSystemsManager,
            IRemoteSystemStateCoordinator stateCoordinator,
            IDiscoveryManager discoveryManager,
            [System.ComponentModel.Composition.Import(AllowDefault = true)]
            IRemoteSystemImageFilter remoteSystemImageFilter)
        {
            _remoteSystemsManager = remoteSystemsManager;
            _connectionStateCoordinator = stateCoordinator;
            _discoveryManager = discoveryManager;
            RemoteSystemImageFilter = remoteSystemImageFilter;

            // Name and version are copied once at construction; the name can change later through
            // its setter, the version cannot.
            CurrentApplicationName = applicationFeatureSet.ApplicationDisplayName;
            CurrentApplicationVersion = applicationFeatureSet.ApplicationVersion;
        }

        public IRemoteSystemImageFilter RemoteSystemImageFilter { get; }

        public string CurrentApplicationName { get; set; }

        public Version CurrentApplicationVersion { get; }

        public bool IsSystemRegisteredAndConnected(string persistentSystemId)
        {
            // True only when a registered system with this id also reports that it is connected.
            return _remoteSystemsManager.RemoteSystems.Any(s => s.PersistentSystemId == persistentSystemId && s.IsConnected());
        }

        public Task<IRemoteSystem> RegisterSystemAsync(string systemAddress, string userName, string password)
        {
            return _remoteSystemsManager.RegisterSystemAsync(systemAddress, userName, password);
        }

        public IDisposable SuppressStateChangesForSystem(string persistentSystemId)
        {
            return _connectionStateCoordinator.SuppressStateChangesForSystem(persistentSystemId);
        }

        public Task RefreshDiscoveredSystemAsync(string persistentSystemId)
        {
            return _discoveryManager.RefreshSystemAsync(persistentSystemId);
        }

        public string GetPersistentSystemId(string productName, string serialNumber, string minionID)
        {
            // Looks up a registered system by product name and serial number and takes its id; if
            // none matches, or the match has no id, this falls back to minionID, or to an empty
            // string when that is null too, so no match with a null minionID returns "".
            var persistentSystemId = _remoteSystemsManager.RemoteSystems
                .FirstOrDefault(s => s.ProductName == productName && s.SerialNumber == serialNumber)
                ?.PersistentSystemId;

            if (persistentSystemId == null)
            {
                persistentSystemId = minionID ?? string.Empty;
            }

            return persistentSystemId;
        }
    }
}
