// Stand-in for the host's SystemsManager: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class SystemsManager
    {
    }
}
