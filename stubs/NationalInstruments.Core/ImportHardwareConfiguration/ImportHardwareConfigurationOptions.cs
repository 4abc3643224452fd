// Stand-in for the host's ImportHardwareConfigurationOptions: only the members this plug-in calls.
namespace NationalInstruments.ImportHardwareConfiguration
{
    public class ImportHardwareConfigurationOptions
    {
    }
}
