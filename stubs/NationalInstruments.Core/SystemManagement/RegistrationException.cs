// Stand-in for the host's RegistrationException: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public class RegistrationException : System.Exception
    {
    }
}
