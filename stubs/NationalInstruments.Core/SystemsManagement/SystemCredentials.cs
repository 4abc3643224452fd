// Stand-in for the host's SystemCredentials: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class SystemCredentials
    {
    }
}
