// Stand-in for the host's HardwareKind: the kind of process that is a piece of hardware (a target or controller).
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemModel
{
    public class HardwareKind : ProcessKind
    {
    }
}
