// Stand-in for the host's IRemoteSystemFilter: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystemFilter
    {
    }
}
