// Stand-in for the host's ISuppressRemoteSystemStateChange: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface ISuppressRemoteSystemStateChange
    {
    }
}
