// Stand-in for the host's IRemoteSystem: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystem
    {
    }
}
