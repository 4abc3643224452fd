// Stand-in for the host's NetworkInterfaceCatalogItem: the catalog entry of a network interface.
namespace NationalInstruments.SystemManagement.Catalog
{
    public static class NetworkInterfaceCatalogItem
    {
        public const string Name = "NetworkInterface";
    }
}
