namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Specifies the status of an operation regarding a path.
    /// </summary>
    internal enum SystemFileOperationPathStatus
    {
        /// <summary>
        /// Valid comes last, so every member before it names a reason the path is rejected.
        /// </summary>
        InvalidCharacters,
        InvalidFileName,
        PathTooLong,
        DirectoryMissing,
        FileMissing,
        Valid
    }
}
