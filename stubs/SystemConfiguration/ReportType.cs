// Stand-in for the host's ReportType: only the members this plug-in calls.
namespace NationalInstruments.SystemConfiguration
{
    public enum ReportType
    {
    }
}
