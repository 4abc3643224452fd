// Stand-in for the host's IDiscoveryResource: a resource a discovery back end found.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IDiscoveryResource
    {
    }
}
