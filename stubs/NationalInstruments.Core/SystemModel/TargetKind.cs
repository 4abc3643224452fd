// Stand-in for the host's TargetKind: the kind of process that is a target under a system controller.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemModel
{
    public class TargetKind : ProcessKind
    {
    }
}
