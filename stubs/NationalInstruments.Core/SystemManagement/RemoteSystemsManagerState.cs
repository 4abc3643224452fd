// Stand-in for the host's RemoteSystemsManagerState: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public enum RemoteSystemsManagerState
    {
    }
}
