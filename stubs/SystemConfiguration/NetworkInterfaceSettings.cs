// Stand-in for the host's NetworkInterfaceSettings: how a formatted target sets up its network.
namespace NationalInstruments.SystemConfiguration
{
    public enum NetworkInterfaceSettings
    {
        DHCP,
    }
}
