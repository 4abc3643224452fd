// Stand-in for the host's ISystemConfigurationSession: only the members this plug-in calls.
namespace NationalInstruments.SystemConfiguration
{
    public interface ISystemConfigurationSession
    {
    }
}
