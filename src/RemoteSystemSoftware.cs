using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PackageManagement;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    internal sealed class RemoteSystemSoftware
    {
        public RemoteSystemSoftware(IReadOnlyDictionary<string, Package> installedPackages)
        {
            InstalledPackages = installedPackages;
            // An empty dictionary means the target reported nothing, so it becomes
            // TargetHasNoInstallationInformation rather than Succeeded; no system image is set on
            // this path.
            QueryStatus = installedPackages.Any() ? InstalledSoftwareQueryStatus.Succeeded : InstalledSoftwareQueryStatus.TargetHasNoInstallationInformation;
        }

        /// <summary>
        /// Takes the status as given, so a caller may pair an empty package set with Succeeded or
        /// a non-empty one with a failure status.
        /// </summary>
        public RemoteSystemSoftware(IReadOnlyDictionary<string, Package> installedPackages, InstalledSoftwareQueryStatus queryStatus, Package systemImage)
        {
            InstalledPackages = installedPackages;
            QueryStatus = queryStatus;
            InstalledSystemImage = systemImage;
        }

        public IReadOnlyDictionary<string, Package> InstalledPackages { get; }

        public InstalledSoftwareQueryStatus QueryStatus { get; } = InstalledSoftwareQueryStatus.Succeeded;

        public Package InstalledSystemImage { get; }

        /// <summary>
        /// Shared single instance with no packages, so its status is
        /// TargetHasNoInstallationInformation and its system image is null.
        /// </summary>
        public static readonly RemoteSystemSoftware Empty = new RemoteSystemSoftware(new Dictionary<string, Package>());
    }
}
