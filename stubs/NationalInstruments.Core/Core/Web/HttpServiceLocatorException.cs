// Stand-in for the host's HttpServiceLocatorException: a service locator did not answer.
using System;

namespace NationalInstruments.Core.Web
{
    public class HttpServiceLocatorException : Exception
    {
        public HttpServiceLocatorException(string message) : base(message)
        {
        }
    }
}
