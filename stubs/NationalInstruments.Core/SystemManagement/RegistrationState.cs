// Stand-in for the host's RegistrationState: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public enum RegistrationState
    {
    }
}
