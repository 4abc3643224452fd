namespace NationalInstruments.Remote.SystemManagement.Software
{
    /// <summary>
    /// Provides string constants used for constructing the command line for the System Utility executable.
    /// </summary>
    internal static class SystemUtilityConstants
    {
        /// <summary>
        /// These switches are passed on the System Utility command line, so they must match its
        /// expected spelling.
        /// </summary>
        public const string OpenFirewallParameter = "-OPENFIREWALL";
        public const string PortParameter = "-PORT";
    }
}
