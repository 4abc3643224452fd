// Stand-in for the host's UserVisibleException: an error whose message is meant for the user.
using System;

namespace NationalInstruments.Core
{
    public class UserVisibleException : Exception
    {
        public UserVisibleException(string message)
            : base(message)
        {
        }

        public UserVisibleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
