// Stand-in for the host's AvailableHardwareInfo: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public class AvailableHardwareInfo
    {
    }
}
