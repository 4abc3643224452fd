// Stand-in for the host's Package: only the members this plug-in calls.
namespace NationalInstruments.PackageManagement
{
    public class Package
    {
    }
}
