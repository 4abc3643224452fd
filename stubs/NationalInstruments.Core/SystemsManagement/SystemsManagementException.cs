// Stand-in for the host's SystemsManagementException: an error of the systems-management service.
using System;

namespace NationalInstruments.SystemsManagement
{
    public class SystemsManagementException : Exception
    {
        public SystemsManagementException(ErrorCode errorCode)
            : this(errorCode, errorCode.ToString())
        {
        }

        public SystemsManagementException(ErrorCode errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public ErrorCode ErrorCode { get; }
    }
}
