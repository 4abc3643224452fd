// Stand-in for the host's INetworkHardwareDiscovery: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface INetworkHardwareDiscovery
    {
    }
}
