namespace NationalInstruments.Remote.SystemManagement.Software
{
    /// <summary>
    /// Specifies the kind of event that occurred on the system environment.
    /// </summary>
    internal enum TargetEventType
    {
        /// <summary>
        /// The connection state of the target changed.
        /// </summary>
        StateChanged,
        /// <summary>
        /// The target began a restart.
        /// </summary>
        BeginningRestart,
        /// <summary>
        /// A file that is currently being read from disk.
        /// </summary>
        GettingFile,
        /// <summary>
        /// A file that is currently being written to disk.
        /// </summary>
        PuttingFile,
        /// <summary>
        /// A directory that is being created on the disk.
        /// </summary>
        CreatingDirectory,
        /// <summary>
        /// A file that is being deleted from the disk.
        /// </summary>
        DeletingFile,
        /// <summary>
        /// A directory that is being deleted from the disk.
        /// </summary>
        DeletingDirectory,
        /// <summary>
        /// A file that is being enumerated on the disk.
        /// </summary>
        EnumeratingFileSystem,
        /// <summary>
        /// A file whose path is currently being renamed.
        /// </summary>
        RenamingFile,
        /// <summary>
        /// A component whose operation should be logged.
        /// </summary>
        CurrentComponent,
        /// <summary>
        /// An operation within a local process that should be logged.
        /// </summary>
        OperationProgress,
        /// <summary>
        /// A file that is currently being downloaded from a feed.
        /// </summary>
        DownloadingFile,
        /// <summary>
        /// A file that is currently being unpacked to disk.
        /// </summary>
        UnpackingFile,
        /// <summary>
        /// A script that is currently being executed on the environment.
        /// </summary>
        RunningInstallScript,
        /// <summary>
        /// An image the system is currently creating.
        /// </summary>
        GetSystemImageCreating,
        /// <summary>
        /// An image the system is currently validating.
        /// </summary>
        GetSystemImageValidating,
        /// <summary>
        /// An image the system is currently deploying.
        /// </summary>
        SetSystemImageDeploying,
        /// <summary>
        /// System is beginning to format.
        /// </summary>
        BeginningFormat,
        /// <summary>
        /// System is complete with the format operation.
        /// </summary>
        CompletingFormat,
    }
}
