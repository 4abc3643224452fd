// Stand-in for the host's ISystemConfigurationSessionFactory: opens sessions to systems.
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemConfiguration
{
    internal interface ISystemConfigurationSessionFactory
    {
        /// <summary>
        /// Opens a session to the system at the first address; throws <see cref="SystemConfigurationException"/>
        /// when it cannot be reached or the credentials are not accepted.
        /// </summary>
        Task<ISystemConfigurationSession> CreateSystemSessionAsync(IRemoteSystemAccessInformation accessInformation, CancellationToken cancellationToken = default);
    }
}
