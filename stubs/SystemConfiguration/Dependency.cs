// Stand-in for the host's Dependency: only the members this plug-in calls.
namespace NationalInstruments.SystemConfiguration
{
    public class Dependency
    {
    }
}
