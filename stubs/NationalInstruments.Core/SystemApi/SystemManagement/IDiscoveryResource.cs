// Stand-in for the host's IDiscoveryResource: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IDiscoveryResource
    {
    }
}
