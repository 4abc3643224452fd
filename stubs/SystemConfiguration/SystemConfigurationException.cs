// Stand-in for the host's SystemConfigurationException: only the members this plug-in calls.
namespace NationalInstruments.SystemConfiguration
{
    public class SystemConfigurationException : System.Exception
    {
    }
}
