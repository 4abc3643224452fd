// Stand-in for the host's ImportLogger: only the members this plug-in calls.
namespace NationalInstruments.ImportHardwareConfiguration
{
    public class ImportLogger
    {
    }
}
