// Stand-in for the host's InstalledSoftwareQueryStatus: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public enum InstalledSoftwareQueryStatus
    {
    }
}
