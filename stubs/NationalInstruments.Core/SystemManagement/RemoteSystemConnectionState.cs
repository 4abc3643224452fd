// Stand-in for the host's RemoteSystemConnectionState.
namespace NationalInstruments.SystemManagement
{
    public enum RemoteSystemConnectionState
    {
        Unknown,
        Disconnected,
        Connected,
        Connecting,
        ConnectionError,
        Offline,
    }
}
