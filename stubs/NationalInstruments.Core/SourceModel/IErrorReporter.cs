// Stand-in for the host's IErrorReporter: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public interface IErrorReporter
    {
    }
}
