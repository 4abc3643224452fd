// Stand-in for the host's HardwareDriverPackageInfo: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public class HardwareDriverPackageInfo
    {
    }
}
