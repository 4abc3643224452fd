// Stand-in for the host's DeleteMode: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public enum DeleteMode
    {
    }
}
