// Stand-in for the host's HardwareIdentifierToCatalogItemMap: maps hardware to the catalog items that model it (the stand-in catalog has none).
using System.ComponentModel.Composition;
using System.Xml.Linq;
using NationalInstruments.SystemModel;

namespace NationalInstruments.ImportHardwareConfiguration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class HardwareIdentifierToCatalogItemMap
    {
        public bool TryGetCatalogItemName(HardwareIdentifier identifier, out XName catalogItemName)
        {
            catalogItemName = null;
            return false;
        }
    }
}
