// Stand-in for the host's HardwareDriverPackageInfo: a package a kind of hardware needs or may use.
namespace NationalInstruments.SystemManagement
{
    public sealed class HardwareDriverPackageInfo
    {
        private HardwareDriverPackageInfo(string packageName, string displayName)
        {
            PackageName = packageName;
            DisplayName = displayName;
        }

        public string PackageName { get; }

        public string DisplayName { get; }

        public bool IsRequired { get; private set; }

        /// <summary>Gets the lowest version that satisfies the requirement; null when any does.</summary>
        public string MinimumRequiredVersion { get; private set; }

        public PlatformSupportType SupportedPlatforms { get; private set; }

        public static Builder CreateBuilder(string packageName, string displayName) => new Builder(new HardwareDriverPackageInfo(packageName, displayName));

        public override string ToString() =>
            $"{PackageName} ({DisplayName}) required={IsRequired} minimum={MinimumRequiredVersion ?? "-"} platforms={SupportedPlatforms}";

        public sealed class Builder
        {
            private readonly HardwareDriverPackageInfo _info;

            internal Builder(HardwareDriverPackageInfo info)
            {
                _info = info;
            }

            public Builder AsRequired(bool isRequired = true)
            {
                _info.IsRequired = isRequired;
                return this;
            }

            public Builder WithMinimumRequiredVersion(string version)
            {
                _info.MinimumRequiredVersion = version;
                return this;
            }

            public Builder WithSupportedPlatforms(PlatformSupportType platforms)
            {
                _info.SupportedPlatforms = platforms;
                return this;
            }

            public HardwareDriverPackageInfo Build() => _info;
        }
    }
}
