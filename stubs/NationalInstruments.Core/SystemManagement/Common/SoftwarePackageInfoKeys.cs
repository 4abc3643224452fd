// Stand-in for the host's SoftwarePackageInfoKeys: the attribute names of an installed package.
namespace NationalInstruments.SystemManagement.Common
{
    public static class SoftwarePackageInfoKeys
    {
        public const string UserVisible = "UserVisible";
        public const string PackageVersion = "PackageVersion";
        public const string DisplayName = "DisplayName";
        public const string DisplayVersion = "DisplayVersion";
    }
}
