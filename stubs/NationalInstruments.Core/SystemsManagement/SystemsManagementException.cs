// Stand-in for the host's SystemsManagementException: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class SystemsManagementException : System.Exception
    {
    }
}
