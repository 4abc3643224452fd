// Stand-in for the host's RemoteSystemAccessIdentifier: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public class RemoteSystemAccessIdentifier
    {
    }
}
