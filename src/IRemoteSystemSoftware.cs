using System.Collections.Generic;
using NationalInstruments.PackageManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Abstracts anything related to remote system software.
    /// </summary>
    internal interface IRemoteSystemSoftware
    {
        /// <summary>
        /// Gets the installed packages on the remote system.
        /// </summary>
        IReadOnlyDictionary<string, Package> InstalledPackages { get; }
    }
}
