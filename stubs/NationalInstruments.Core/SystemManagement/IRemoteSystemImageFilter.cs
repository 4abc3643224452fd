// Stand-in for the host's IRemoteSystemImageFilter: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystemImageFilter
    {
    }
}
