using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Models caching the connection information for remote systems.
    /// </summary>
    internal interface IRemoteSystemCacheManager
    {
        /// <summary>
        /// Caches the connection information for a remote system given an established session.
        /// </summary>
        /// <param name="remoteSession"> The session to use when caching the connection information. </param>
        Task AddOrUpdateCachedSystemAsync(ISystemConfigurationSession remoteSession);

        /// <summary>
        /// Removes the cache of a remote system by it's target name.
        /// </summary>
        /// <param name="targetName"> The targetName of the system being removed. </param>
        Task RemoveCachedSystemAsync(string targetName);
    }
}
