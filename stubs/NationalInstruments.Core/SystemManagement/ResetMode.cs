// Stand-in for the host's ResetMode: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public enum ResetMode
    {
    }
}
