// Stand-in for the host's ImportHardwareConfigurationOptions and its modes: how the host imports a hardware configuration file.
using System;
using System.Threading.Tasks;
using NationalInstruments.SystemApi;

namespace NationalInstruments.ImportHardwareConfiguration
{
    public class ImportHardwareConfigurationOptions
    {
        public ExitMode ExitBehavior { get; set; }

        public ImportMode ImportBehavior { get; set; }

        public string ImportFilePath { get; set; }

        public ConflictResolutionInteractionMode InteractionBehavior { get; set; }

        public bool RetryOnFailure { get; set; }

        /// <summary>Gets or sets what refreshes the hardware once the import is done.</summary>
        public Func<Task> RefreshHardwareAction { get; set; }

        public Func<IReadOnlyPropertyBag, bool> CanSimulatePropertyBagPredicate { get; set; }

        public Func<Guid, string> NonHardwareTypeNameLookup { get; set; }
    }

    public enum ExitMode
    {
        LeaveOpen,
    }

    public enum ImportMode
    {
        SyncHwToProject,
    }

    public enum ConflictResolutionInteractionMode
    {
        UserInteraction,
    }
}
