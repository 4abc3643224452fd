namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// These strings are the keys and values exchanged with the remote management service. They
    /// must match exactly, case included, and are compared as plain strings, so a change here
    /// breaks lookups on targets that still report the old text. Keys ending in GrainsDataKey name
    /// fields in a target's grain data. For example, os_family is compared against "Windows" or
    /// "NILinuxRT", and cpuarch is compared against "x86_64" for 64-bit Linux, "x64" for 64-bit
    /// Windows or "armv7l" for ARMv7. The hostname key is "localhost" as written, not "host".
    /// is_superuser_password_set is the grain behind the administrator-password state that
    /// TargetHasBlankPasswordChecker uses to warn about blank passwords. RootUsername is the
    /// administrator account for logging in to a target. SystemBagResourceUri names the system
    /// resource's path for property and resource calls.
    /// </summary>
    internal static class MinionManagerConstants
    {
        /// <summary>
        /// A constant defining the path to the system resource.
        /// </summary>
        public const string SystemBagResourceUri = "system";

        /// <summary>
        /// A constant defining the username to use when logging in as a system administrator.
        /// </summary>
        public const string RootUsername = "root";

        /// <summary>
        /// A constant defining the grain value for the master.
        /// </summary>
        public const string MasterGrainsDataKey = "master";

        /// <summary>
        /// A constant defining the grain value for the hostname.
        /// </summary>
        public const string HostnameGrainsDataKey = "localhost";

        /// <summary>
        /// A constant defining the grain value for the fully qualified domain name.
        /// </summary>
        public const string FullDnsNameGrainsDataKey = "fqdn";

        /// <summary>
        /// A constant defining the grain value for the system comment.
        /// </summary>
        public const string SystemCommentGrainsDataKey = "computer_desc";

        /// <summary>
        /// A constant defining the grain value for the Ipv4 address.
        /// </summary>
        public const string Ipv4AddressesGrainsDataKey = "ipv4";

        /// <summary>
        /// A constant defining the grain value for the system image name.
        /// </summary>
        public const string SystemImageNameGrainsDataKey = "nilrt_system_image_name";

        /// <summary>
        /// A constant defining the grain value for the system image version.
        /// </summary>
        public const string SystemImageVersionGrainsDataKey = "nilrt_system_image_version";

        /// <summary>
        /// A constant defining the grain value for determining if the admin password has been set.
        /// </summary>
        public const string HasAdminPasswordGrainsDataKey = "is_superuser_password_set";

        /// <summary>
        /// A constant defining the grain value for the operating system.
        /// </summary>
        public const string OperatingSystemFamilyGrainsDataKey = "os_family";

        /// <summary>
        /// A constant defining the value as Windows.
        /// </summary>
        public const string OperatingSystemFamilyWindows = "Windows";

        /// <summary>
        /// A constant defining the value as NI Linux RT.
        /// </summary>
        public const string OperatingSystemFamilyLinuxRealTime = "NILinuxRT";

        /// <summary>
        /// A constant defining the grain value of cpu architecture type.
        /// </summary>
        public const string CpuArchitectureGrainsDataKey = "cpuarch";

        /// <summary>
        /// A constant defining the value of x86_64 for a 64bit-32bit Linux processor.
        /// </summary>
        public const string CpuArchitecture64bit32bit = "x86_64";

        /// <summary>
        /// A constant defining the value of x64 for a 64bit windows processor.
        /// </summary>
        public const string CpuArchitecture64bit = "x64";

        /// <summary>
        /// A constant defining the value of armv7l for a ARMv7 processor.
        /// </summary>
        public const string CpuArchitectureArmV7 = "armv7l";
    }
}
