// Stand-in for the host's INetworkHardwareConfigurationBackEnd: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface INetworkHardwareConfigurationBackEnd
    {
    }
}
