// Stand-in for the host's NetworkControllerKind: the kind of process that is the network controller of a device.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemModel
{
    public class NetworkControllerKind : ProcessKind
    {
    }
}
