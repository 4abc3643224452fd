// Stand-in for the host's DiscoveredSystem: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class DiscoveredSystem
    {
    }
}
