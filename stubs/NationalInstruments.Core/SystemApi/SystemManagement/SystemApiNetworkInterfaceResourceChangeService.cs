// Stand-in for the host's SystemApiNetworkInterfaceResourceChangeService: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public class SystemApiNetworkInterfaceResourceChangeService
    {
    }
}
