namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Provides status for the process of logging into a system.
    /// </summary>
    internal enum CreateSessionState
    {
        /// <summary>
        /// Start is the default value, since it is the first member.
        /// </summary>
        Start,
        Connecting,
        PasswordRequired,
        ConfirmingPassword,
        /// <summary>
        /// Reached after a password attempt fails.
        /// </summary>
        IncorrectPassword,
        Error
    }
}
