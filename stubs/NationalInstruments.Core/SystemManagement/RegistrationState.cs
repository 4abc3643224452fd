// Stand-in for the host's RegistrationState.
namespace NationalInstruments.SystemManagement
{
    public enum RegistrationState
    {
        Discovered,
        Registered,
        RegisteredToOtherSystem,
        CanRegister,
        Unsupported,
    }
}
