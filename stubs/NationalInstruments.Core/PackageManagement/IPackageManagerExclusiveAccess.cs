// Stand-in for the host's IPackageManagerExclusiveAccess: only the members this plug-in calls.
namespace NationalInstruments.PackageManagement
{
    public interface IPackageManagerExclusiveAccess
    {
    }
}
