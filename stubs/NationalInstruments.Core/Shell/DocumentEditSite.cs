// Stand-in for the host's DocumentEditSite: only the members this plug-in calls.
namespace NationalInstruments.Shell
{
    public class DocumentEditSite
    {
    }
}
