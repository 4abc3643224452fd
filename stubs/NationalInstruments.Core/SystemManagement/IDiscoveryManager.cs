// Stand-in for the host's IDiscoveryManager: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface IDiscoveryManager
    {
    }
}
