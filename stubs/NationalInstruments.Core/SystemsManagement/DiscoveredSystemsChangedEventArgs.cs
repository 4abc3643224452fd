// Stand-in for the host's DiscoveredSystemsChangedEventArgs: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class DiscoveredSystemsChangedEventArgs
    {
    }
}
