// Stand-in for the host's System Configuration ErrorCode and StatusCodes: the status codes (HRESULTs)
// System Configuration operations report.
namespace NationalInstruments.SystemConfiguration
{
    public enum ErrorCode
    {
        OK = 0,
        INVALID_ARG = unchecked((int)0x80070057),
        /// <summary>The target's software is too old for the operation.</summary>
        SOFTWARE_TOO_OLD = unchecked((int)0x80040370),
        /// <summary>The user name or password was not accepted.</summary>
        PASSWORD_INCORRECT = unchecked((int)0x8004038A),
        /// <summary>The user may not log in to the target.</summary>
        ACCESS_DENIED = unchecked((int)0x8004037D),
        /// <summary>No system answered at the address.</summary>
        SYSTEM_NOT_FOUND = unchecked((int)0x800402A5),
        /// <summary>The session is read-only (a technical report).</summary>
        SESSION_READ_ONLY = unchecked((int)0x80040374),
        FEED_ALREADY_EXISTS = unchecked((int)0x800404B0),
        FEED_DOES_NOT_EXIST = unchecked((int)0x800404B1),
        /// <summary>A component to install is not in the target's enabled feeds.</summary>
        COMPONENT_NOT_FOUND = unchecked((int)0x800404B2),
        /// <summary>The install or uninstall would leave broken dependencies.</summary>
        BROKEN_DEPENDENCIES = unchecked((int)0x800404B3),
    }

    public static class StatusCodes
    {
        public const ErrorCode S_OK = ErrorCode.OK;
    }
}
