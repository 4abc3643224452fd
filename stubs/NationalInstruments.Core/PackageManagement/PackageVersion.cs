// Stand-in for the host's PackageVersion: only the members this plug-in calls.
namespace NationalInstruments.PackageManagement
{
    public class PackageVersion
    {
    }
}
