// Stand-in for the host's IRemoteSystemsManagerNotification: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystemsManagerNotification
    {
    }
}
