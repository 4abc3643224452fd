// Stand-in for the host's IRemoteSystemAccessInformation: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface IRemoteSystemAccessInformation
    {
    }
}
