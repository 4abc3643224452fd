// Stand-in for the host's ConnectionState: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public enum ConnectionState
    {
    }
}
