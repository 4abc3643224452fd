namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Provides status for the process of connecting to and querying a system's software state.
    /// </summary>
    internal enum SoftwareDialogPage
    {
        /// <summary>
        /// Progress is the default value, since it is the first member.
        /// </summary>
        Progress,
        SystemImageSelection,
        FormatWarning,
        FormatFailed,
        FormatProgress,
        /// <summary>
        /// These values are ordinals only; a stored or compared number changes if a page is
        /// inserted or reordered.
        /// </summary>
        SetAdministratorPassword,
        EnvironmentSelection,
        InvalidFeeds,
        OfflineTroubleshooting,
        OfflineFeedPrompt,
        PackageSelection,
        InstallReview,
        InstallProgress,
        InstallSucceeded,
        InstallFailed,
        FirmwareUpdateRequired,
        FirmwareSelection,
        FirmwareUpdateResults,
        SoftwareQueryError
    }
}
