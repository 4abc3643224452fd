// Stand-in for the host's NetworkInterfaceKind: the kind of process that is a network interface of a device.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemModel
{
    public class NetworkInterfaceKind : ProcessKind
    {
    }
}
