// Stand-in for the host's Minion: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class Minion
    {
    }
}
