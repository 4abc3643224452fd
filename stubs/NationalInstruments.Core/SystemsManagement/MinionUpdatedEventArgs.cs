// Stand-in for the host's MinionUpdatedEventArgs: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class MinionUpdatedEventArgs
    {
    }
}
