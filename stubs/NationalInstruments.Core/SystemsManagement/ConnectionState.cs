// Stand-in for the host's systems-management ConnectionState: the connection of a minion.
namespace NationalInstruments.SystemsManagement
{
    public enum ConnectionState
    {
        Negotiating,
        OffLine,
        OnLine,
        Failed,
        Connecting,
    }
}
