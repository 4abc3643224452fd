using System.Threading.Tasks;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Opens a System Configuration session for a dialog, interacting with the user as needed.
    /// </summary>
    internal interface ISessionCreationInteractionStrategy
    {
        /// <summary>
        /// Opens a session to the system, showing progress and asking for the password when the
        /// cached one is rejected.
        /// </summary>
        /// <param name="accessInformation">The system; its password is updated when the user types a new one.</param>
        /// <param name="sessionFactory">Creates the session.</param>
        /// <returns>The open session.</returns>
        Task<ISystemConfigurationSession> CreateWithProgressAsync(IRemoteSystemAccessInformation accessInformation, ISystemConfigurationSessionFactory sessionFactory);
    }
}
