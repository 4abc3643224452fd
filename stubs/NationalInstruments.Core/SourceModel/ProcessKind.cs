// Stand-in for the host's ProcessKind: the kind of a process in the system model.
namespace NationalInstruments.SourceModel
{
    public abstract class ProcessKind
    {
    }
}
