// Stand-in for the host's RefreshableMinionProperties: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    [System.Flags]
    public enum RefreshableMinionProperties
    {
        None = 0,
    }
}
