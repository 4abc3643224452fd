// Stand-in for the host's RemoteSystemConnectionState: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public enum RemoteSystemConnectionState
    {
    }
}
