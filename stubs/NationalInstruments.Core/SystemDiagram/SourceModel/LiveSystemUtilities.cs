// Stand-in for the host's live system diagram: the document that shows the systems this computer
// works with, and the one of them that is selected. It finds systems in the remote systems list.
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemDiagram.SourceModel
{
    public static class LiveSystemUtilities
    {
        /// <summary>Finds the live system document of the host.</summary>
        public static LiveSystemDefinition FindLiveSystemDefinition(ICompositionHost host) => host.GetSharedExportedValue<LiveSystemDefinition>();

        /// <summary>Selects the listed system with the persistent id in the live system document.</summary>
        public static Task EnsureSystemSelectedAsync(LiveSystemDefinition definition, string persistentSystemId)
        {
            var system = definition.RemoteSystemsManager.RemoteSystems.FirstOrDefault(s => s.PersistentSystemId == persistentSystemId)
                ?? throw new InvalidOperationException($"No listed system has the id '{persistentSystemId}'.");
            definition.SelectedSystem = system;
            return Task.CompletedTask;
        }
    }

    /// <summary>The live system document.</summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class LiveSystemDefinition
    {
        [ImportingConstructor]
        public LiveSystemDefinition(IRemoteSystemsManager remoteSystemsManager)
        {
            RemoteSystemsManager = remoteSystemsManager;
        }

        internal IRemoteSystemsManager RemoteSystemsManager { get; }

        /// <summary>Gets the selected system; null when none is.</summary>
        public IRemoteSystem SelectedSystem { get; internal set; }
    }
}
