// Stand-in for the host's ProcessKind: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public abstract class ProcessKind
    {
    }
}
