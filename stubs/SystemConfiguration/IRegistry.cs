// Stand-in for the host's IRegistry: only the members this plug-in calls.
namespace NationalInstruments.SystemConfiguration
{
    public interface IRegistry
    {
    }
}
