// Stand-in for the host's HardwareIdentifierToCatalogItemMap: only the members this plug-in calls.
namespace NationalInstruments.ImportHardwareConfiguration
{
    public class HardwareIdentifierToCatalogItemMap
    {
    }
}
