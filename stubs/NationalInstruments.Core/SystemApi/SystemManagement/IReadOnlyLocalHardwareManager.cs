// Stand-in for the host's IReadOnlyLocalHardwareManager: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IReadOnlyLocalHardwareManager
    {
    }
}
