// Stand-in for the host's IRemoteDiscoveryBackEnd: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IRemoteDiscoveryBackEnd
    {
    }
}
