// Stand-in for the host's UnsupportedRegistrationException: the target is not supported.

namespace NationalInstruments.SystemManagement
{
    public class UnsupportedRegistrationException : RegistrationException
    {
        public UnsupportedRegistrationException()
            : base("The system is not supported.")
        {
        }
    }
}
