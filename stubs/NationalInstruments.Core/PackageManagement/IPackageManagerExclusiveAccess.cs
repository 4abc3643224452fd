// Stand-in for the host's IPackageManagerExclusiveAccess: one package-manager operation at a time.
using System;
using System.Threading.Tasks;

namespace NationalInstruments.PackageManagement
{
    public interface IPackageManagerExclusiveAccess
    {
        /// <summary>Waits until no other package-manager work runs; disposing the result lets the next one in.</summary>
        Task<IDisposable> EnterPackageManagerCriticalSectionAsync();
    }
}
