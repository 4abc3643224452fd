// Stand-in for the host's EthernetConnectorKind: the kind of process that is an ethernet connector of a device.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemModel
{
    public class EthernetConnectorKind : ProcessKind
    {
    }
}
