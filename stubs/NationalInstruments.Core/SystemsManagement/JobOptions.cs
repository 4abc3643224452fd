// Stand-in for the host's JobOptions: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class JobOptions
    {
    }
}
