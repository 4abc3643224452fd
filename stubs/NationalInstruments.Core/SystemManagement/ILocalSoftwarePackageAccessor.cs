// Stand-in for the host's ILocalSoftwarePackageAccessor: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface ILocalSoftwarePackageAccessor
    {
    }
}
