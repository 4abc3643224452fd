// Stand-in for the host's RemoteInitializationException: a remote system's back end could not be initialized.
using System;

namespace NationalInstruments.SystemManagement
{
    public class RemoteInitializationException : Exception
    {
        public RemoteInitializationException(string message)
            : base(message)
        {
        }

        public RemoteInitializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
