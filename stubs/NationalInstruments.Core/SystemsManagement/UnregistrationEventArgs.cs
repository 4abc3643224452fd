// Stand-in for the host's UnregistrationEventArgs: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class UnregistrationEventArgs
    {
    }
}
