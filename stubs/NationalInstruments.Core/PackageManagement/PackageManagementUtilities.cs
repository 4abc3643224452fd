// Stand-in for the host's PackageManagementUtilities: version display helpers.
using System.Linq;

namespace NationalInstruments.PackageManagement
{
    public static class PackageManagementUtilities
    {
        /// <summary>Gets the major.minor part of a version, e.g. "23.5" for "23.5.0.49152-0+f0".</summary>
        public static string GetShortPackageVersionString(this PackageVersion version)
        {
            var numbers = version.UpstreamVersion.Split('+', '~')[0].Split('.');
            return string.Join(".", numbers.Take(2));
        }
    }
}
