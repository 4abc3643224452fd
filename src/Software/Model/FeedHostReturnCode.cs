namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Indicates a type of success or failure during an operation managing a local system feed server.
    /// </summary>
    internal enum FeedHostReturnCode
    {
        /// <summary>
        /// Success is zero and every failure is negative, so a caller can test the sign alone.
        /// </summary>
        Success = 0,
        MiscellaneousFailure = -1,
        WebServerNotInstalled = -2,
        WebServerNotRunning = -3,
        WebServerAlreadyRunning = -4,
        InvalidFeedUriFormat = -5,
        PortInUse = -6,
        PortBlocked = -7,
        RequiresAdministrator = -8,
        InvalidCommandLineFormat = -9,
        UnableToStartWebServer = -10,
        UnableToAllowPortInFirewall = -11,
        UnableToFindUnusedPort = -12,
        FeedOperationNotSupported = -13,
        /// <summary>
        /// Raised when only some of the feeds could be reached.
        /// </summary>
        NotAllFeedsAccessible = -14,
    }
}
