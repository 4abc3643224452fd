// Stand-in for the host's BrowseOption: only the members this plug-in calls.
namespace NationalInstruments.Controls
{
    public enum BrowseOption
    {
    }
}
