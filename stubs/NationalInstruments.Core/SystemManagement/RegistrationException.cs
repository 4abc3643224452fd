// Stand-in for the host's RegistrationException: a remote system could not be registered (a message for the user).
using System;
using NationalInstruments.Core;

namespace NationalInstruments.SystemManagement
{
    public class RegistrationException : UserVisibleException
    {
        public RegistrationException()
            : base(null)
        {
        }

        public RegistrationException(string message)
            : base(message)
        {
        }

        public RegistrationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
