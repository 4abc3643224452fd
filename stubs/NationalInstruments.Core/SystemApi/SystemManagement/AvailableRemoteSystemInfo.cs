// Stand-in for the host's AvailableRemoteSystemInfo: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public class AvailableRemoteSystemInfo
    {
    }
}
