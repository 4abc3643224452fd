// Stand-in for the host's Package: an installed or available software package, built through a
// builder.
using System;

namespace NationalInstruments.PackageManagement
{
    public class Package
    {
        private Package(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string DisplayName { get; private set; }

        public PackageVersion PackageVersion { get; private set; }

        public string DisplayVersion { get; private set; }

        public string ShortDescription { get; private set; }

        public override string ToString() => $"{Name} {PackageVersion}";

        public static Builder CreateBuilder(string name) => new Builder(new Package(name));

        /// <summary>Reads a Debian control-file boolean ("yes"/"true"/"1").</summary>
        public static bool GetDebianBooleanStringValue(string value)
        {
            value = value?.Trim();
            return string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase)
                || value == "1";
        }

        public sealed class Builder
        {
            private readonly Package _package;

            internal Builder(Package package)
            {
                _package = package;
            }

            public Builder WithDisplayName(string displayName)
            {
                _package.DisplayName = displayName;
                return this;
            }

            /// <summary>Sets the version; throws <see cref="ArgumentException"/> if it does not parse.</summary>
            public Builder WithPackageVersion(string version)
            {
                _package.PackageVersion = new PackageVersion(version);
                return this;
            }

            public Builder WithDisplayVersion(string displayVersion)
            {
                _package.DisplayVersion = displayVersion;
                return this;
            }

            public Builder WithShortDescription(string description)
            {
                _package.ShortDescription = description;
                return this;
            }

            /// <summary>Sets the long description, which nothing here shows.</summary>
            public Builder WithLongDescription(string description) => this;

            public Package Build()
            {
                _package.DisplayName ??= _package.Name;
                return _package;
            }
        }
    }
}
