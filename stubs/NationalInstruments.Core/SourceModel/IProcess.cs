// Stand-in for the host's IProcess: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public interface IProcess
    {
    }
}
