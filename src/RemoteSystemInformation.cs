using System.Collections.Generic;
using NationalInstruments.PackageManagement;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Contains various information about the remote system.
    /// </summary>
    internal sealed class RemoteSystemInformation
    {
        /// <summary>
        /// Backs Empty: no packages, a query that has not run, no system image, and an
        /// administrator password assumed set.
        /// </summary>
        private RemoteSystemInformation()
        {
            InstalledPackages = new Dictionary<string, Package>();
            QueryStatus = InstalledSoftwareQueryStatus.NotExecuted;
            // True rather than null, so consumers of Empty report a password as present instead of
            // leaving the status unknown.
            HasAdministratorPassword = true;
        }

        /// <summary>
        /// Arguments are stored as given without null checks. systemImage may be null, and a null
        /// hasAdministratorPassword means the status is unknown.
        /// </summary>
        public RemoteSystemInformation(
            IReadOnlyDictionary<string, Package> installedPackages,
            InstalledSoftwareQueryStatus queryStatus,
            Package systemImage,
            bool? hasAdministratorPassword)
        {
            InstalledPackages = installedPackages;
            QueryStatus = queryStatus;
            InstalledSystemImage = systemImage;
            HasAdministratorPassword = hasAdministratorPassword;
        }

        /// <summary>
        /// Dictionary where key is product tag and value is <see cref="Package"/>.
        /// </summary>
        public IReadOnlyDictionary<string, Package> InstalledPackages { get; }

        /// <summary>
        /// <see cref="Package"/> containing information about the installed system image.
        /// </summary>
        public Package InstalledSystemImage { get; }

        /// <summary>
        /// <see cref="bool"/> indicating whether the administrator has an assigned password or not. Null indicates unknown status.
        /// </summary>
        public bool? HasAdministratorPassword { get; }

        /// <summary>
        /// Resource change query status.
        /// </summary>
        public InstalledSoftwareQueryStatus QueryStatus { get; }

        /// <summary>
        /// <see cref="RemoteSystemInformation"/> that represents an empty value.
        /// </summary>
        public static readonly RemoteSystemInformation Empty = new RemoteSystemInformation();
    }
}
