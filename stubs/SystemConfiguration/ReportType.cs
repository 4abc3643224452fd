// Stand-in for the host's ReportType: the formats of a technical report.
namespace NationalInstruments.SystemConfiguration
{
    public enum ReportType
    {
        Zip,
        BasicHtml,
    }
}
