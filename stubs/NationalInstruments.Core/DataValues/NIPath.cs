// Stand-in for the host's NIPath: only the members this plug-in calls.
namespace NationalInstruments.DataValues
{
    public class NIPath
    {
    }
}
