// Stand-in for the host's HardwareManagerUpdateEventArgs: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public class HardwareManagerUpdateEventArgs
    {
    }
}
