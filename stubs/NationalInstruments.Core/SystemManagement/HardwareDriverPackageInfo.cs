// Stand-in for the host's HardwareDriverPackageInfo: a package a kind of hardware needs or may use.
namespace NationalInstruments.SystemManagement
{
    public sealed class HardwareDriverPackageInfo
    {
        private HardwareDriverPackageInfo(Builder builder)
        {
            PackageName = builder.PackageName;
            DisplayName = builder.DisplayName;
            IsRequired = builder.IsRequired;
            MinimumRequiredVersion = builder.MinimumRequiredVersion;
            SupportedPlatforms = builder.SupportedPlatforms;
        }

        public string PackageName { get; }

        public string DisplayName { get; }

        public bool IsRequired { get; }

        /// <summary>Gets the lowest version that satisfies the requirement; null when any does.</summary>
        public string MinimumRequiredVersion { get; }

        public PlatformSupportType SupportedPlatforms { get; }

        public static Builder CreateBuilder(string packageName, string displayName) => new Builder(packageName, displayName);

        public override string ToString() =>
            $"{PackageName} ({DisplayName}) required={IsRequired} minimum={MinimumRequiredVersion ?? "-"} platforms={SupportedPlatforms}";

        public sealed class Builder
        {
            internal Builder(string packageName, string displayName)
            {
                PackageName = packageName;
                DisplayName = displayName;
            }

            internal string PackageName { get; }

            internal string DisplayName { get; }

            internal bool IsRequired { get; private set; }

            internal string MinimumRequiredVersion { get; private set; }

            internal PlatformSupportType SupportedPlatforms { get; private set; }

            public Builder AsRequired(bool isRequired = true)
            {
                IsRequired = isRequired;
                return this;
            }

            public Builder WithMinimumRequiredVersion(string version)
            {
                MinimumRequiredVersion = version;
                return this;
            }

            public Builder WithSupportedPlatforms(PlatformSupportType platforms)
            {
                SupportedPlatforms = platforms;
                return this;
            }

            public HardwareDriverPackageInfo Build() => new HardwareDriverPackageInfo(this);
        }
    }
}
