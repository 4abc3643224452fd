// Stand-in for the host's ISystemConfigurationSessionFactory: only the members this plug-in calls.
namespace NationalInstruments.SystemConfiguration
{
    public interface ISystemConfigurationSessionFactory
    {
    }
}
