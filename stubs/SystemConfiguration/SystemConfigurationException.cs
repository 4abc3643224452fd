// Stand-in for the host's SystemConfigurationException: a failed System Configuration operation with
// its status code.
using System;
using System.Globalization;

namespace NationalInstruments.SystemConfiguration
{
    public class SystemConfigurationException : Exception
    {
        public SystemConfigurationException(string message)
            : this(message, ErrorCode.INVALID_ARG)
        {
        }

        public SystemConfigurationException(string message, ErrorCode errorCode)
            : base(string.IsNullOrEmpty(message) ? DescribeErrorCode(errorCode) : message)
        {
            ErrorCode = errorCode;
            HResult = (int)errorCode;
        }

        public ErrorCode ErrorCode { get; }

        /// <summary>Gets the message with the status code, as shown to users.</summary>
        public string FormatUserVisibleMessage()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0} (error code {1})", Message, (int)ErrorCode);
        }

        private static string DescribeErrorCode(ErrorCode errorCode)
        {
            switch (errorCode)
            {
                case ErrorCode.OK: return "The operation completed successfully.";
                case ErrorCode.PASSWORD_INCORRECT: return "The user name or password is incorrect.";
                case ErrorCode.ACCESS_DENIED: return "Access to the system was denied.";
                case ErrorCode.SYSTEM_NOT_FOUND: return "The system could not be found on the network.";
                case ErrorCode.SESSION_READ_ONLY: return "The system is read-only.";
                case ErrorCode.SOFTWARE_TOO_OLD: return "The software on the system is too old for this operation.";
                case ErrorCode.FEED_ALREADY_EXISTS: return "A feed with this name already exists.";
                case ErrorCode.FEED_DOES_NOT_EXIST: return "The feed does not exist.";
                case ErrorCode.COMPONENT_NOT_FOUND: return "The software component is not available from the system's feeds.";
                case ErrorCode.BROKEN_DEPENDENCIES: return "The operation would break software dependencies.";
                case ErrorCode.INVALID_ARG: return "A parameter is not valid.";
                default: return string.Format(CultureInfo.InvariantCulture, "System Configuration error 0x{0:X8}.", (int)errorCode);
            }
        }
    }
}
