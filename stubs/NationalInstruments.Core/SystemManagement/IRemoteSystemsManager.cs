// Stand-in for the host's IRemoteSystemsManager: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystemsManager
    {
    }
}
