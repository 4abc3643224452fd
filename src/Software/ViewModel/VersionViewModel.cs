namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    using System;
    using NationalInstruments.PackageManagement;
    using NationalInstruments.SystemConfiguration;
    using NationalInstruments.SystemManagement;

    /// <summary>
    /// Represents the version of a software component installed on the system.
    /// </summary>
    internal sealed class VersionViewModel
    {
        private readonly Lazy<string> _shortVersion;

        public VersionViewModel(SoftwareComponent softwareComponent)
        {
            SoftwareComponent = softwareComponent;
            // Parsed eagerly, so a version string that PackageVersion cannot parse fails at
            // construction instead of on first display.
            PackageVersion = new PackageVersion(SoftwareComponent.Version);
            // The short form is computed on first use and cached for the lifetime of the instance.
            _shortVersion = new Lazy<string>(GenerateShortVersion);
        }

        public SoftwareComponent SoftwareComponent { get; }

        public PackageVersion PackageVersion { get; }

        /// <summary>
        /// Derived from the parsed PackageVersion, whereas FullVersion returns the raw component
        /// string unchanged.
        /// </summary>
        public string ShortVersion => _shortVersion.Value;

        public string FullVersion => SoftwareComponent.Version;

        /// <summary>
        /// Copy to clipboard for UI can call this method for copying to the clipboard.
        /// </summary>
        /// <returns>The full version name</returns>
        public override string ToString() => FullVersion;

        private string GenerateShortVersion()
        {
            return PackageManagementUtilities.GetShortPackageVersionString(PackageVersion);
        }
    }
}
