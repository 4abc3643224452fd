// Stand-in for the host's InvalidCredentialsRegistrationException: the user name or password was refused.
using System;

namespace NationalInstruments.SystemManagement
{
    public class InvalidCredentialsRegistrationException : RegistrationException
    {
        public InvalidCredentialsRegistrationException()
            : base("The user name or password was refused.")
        {
        }

        public InvalidCredentialsRegistrationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
