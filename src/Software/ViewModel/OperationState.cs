namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Indicates the state of an operation in a progress dialog.
    /// </summary>
    internal enum OperationState
    {
        /// <summary>
        /// Pending is the default value; NotApplicable marks an operation that is skipped.
        /// </summary>
        Pending,
        Running,
        Succeeded,
        Failed,
        NotApplicable
    }
}
