// Stand-in for the host's InvalidTargetRegistrationException: the target could not be reached or used.
using System;

namespace NationalInstruments.SystemManagement
{
    public class InvalidTargetRegistrationException : RegistrationException
    {
        public InvalidTargetRegistrationException()
            : base("The system could not be reached or used.")
        {
        }

        public InvalidTargetRegistrationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
