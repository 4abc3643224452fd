using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Decides whether a remote system is supported: its operating system must be one this plug-in
    /// manages, and every [ExportRemoteSystemFilter] part that applies to it must agree. A filter applies
    /// when its product name is empty or the system's, and its architectures name the system's. An
    /// inclusive filter keeps only the systems it supports; an exclusive one drops the systems it supports.
    /// </summary>
    [Export(typeof(RemoteSystemsSupportChecker))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class RemoteSystemsSupportChecker
    {
        private static readonly string[] _supportedArchitectures = { "NI-Linux x64", "Linux-ARMv7", "Windows x64" };

        private readonly IEnumerable<System.Lazy<IRemoteSystemFilter, IRemoteSystemFilterMetadata>> _filters;

        [ImportingConstructor]
        public RemoteSystemsSupportChecker([ImportMany] IEnumerable<System.Lazy<IRemoteSystemFilter, IRemoteSystemFilterMetadata>> filters)
        {
            _filters = filters;
        }

        public bool IsSupported(IRemoteSystem system)
        {
            return system != null
                && _supportedArchitectures.Contains(system.OperatingSystemArchitecture)
                && _filters.Where(f => AppliesTo(f.Metadata, system)).All(f => f.Value.SupportsSystem(system) == f.Metadata.IsInclusive);
        }

        private static bool AppliesTo(IRemoteSystemFilterMetadata filter, IRemoteSystem system)
        {
            return (string.IsNullOrEmpty(filter.ProductName) || filter.ProductName == system.ProductName)
                && (filter.OperatingSystemArchitectures == null || filter.OperatingSystemArchitectures.Contains(system.OperatingSystemArchitecture));
        }
    }
}
