// Stand-in for the host's SystemApiResource: a resource URI and its property bag.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public class SystemApiResource : IDiscoveryResource
    {
    }
}
