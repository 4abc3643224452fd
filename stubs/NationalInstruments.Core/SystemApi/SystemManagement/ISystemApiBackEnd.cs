// Stand-in for the host's ISystemApiBackEnd: a back end whose resources carry System API bags.
// The failed experts and the installed software have defaults (none, not queried), so a back end
// of a remote system need not give them.
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PackageManagement;
using NationalInstruments.SystemApi.Hardware;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface ISystemApiBackEnd
    {
        /// <summary>Gets the resource of the system itself.</summary>
        IDiscoveryResource SystemResource { get; }

        /// <summary>Gets the hardware drivers of the system that failed to load.</summary>
        IEnumerable<ExpertDetails> FailedExperts => Enumerable.Empty<ExpertDetails>();

        /// <summary>Gets the result of the last query of the system's installed software.</summary>
        InstalledSoftwareQueryStatus GetInstalledSoftwareQueryResult(out IReadOnlyDictionary<string, Package> installedSoftware)
        {
            installedSoftware = new Dictionary<string, Package>();
            return InstalledSoftwareQueryStatus.NotExecuted;
        }
    }
}
