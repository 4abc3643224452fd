// Stand-in for the host's ILocalSoftwarePackageAccessor: the software installed on this computer.
using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.PackageManagement;

namespace NationalInstruments.SystemManagement
{
    public interface ILocalSoftwarePackageAccessor
    {
        Task<(InstalledSoftwareQueryStatus, IEnumerable<Package>)> GetInstalledSoftwarePackagesAsync();
    }
}
