// Stand-in for the host's ServiceType: the services a resource offers.
namespace NationalInstruments.SystemApi
{
    public enum ServiceType
    {
        Network,
        NetworkInterface,
        SystemInterface,
    }
}
