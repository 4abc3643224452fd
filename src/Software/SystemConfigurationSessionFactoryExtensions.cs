using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software
{
    /// <summary>
    /// Helpers that create sessions with a candidate password and cache it on the access
    /// information only once a session has been created with it.
    /// </summary>
    internal static class SystemConfigurationSessionFactoryExtensions
    {
        /// <summary>
        /// Creates a new session using a specified remote system password and
        /// updates the cached password in the provided remote system access information.
        /// </summary>
        /// <param name="factory">The system session factory used to create the session.</param>
        /// <param name="accessInformation">Information to identify and access the remote system.</param>
        /// <param name="overridePassword">The system password for the session.</param>
        /// <param name="cancellationToken">A token to cancel the operation.</param>
        /// <returns>A task that will produce a new system session.</returns>
        public static async Task<NationalInstruments.SystemConfiguration.ISystemConfigurationSession> CreateSessionAndUpdateAccessPasswordAsync(this NationalInstruments.SystemConfiguration.ISystemConfigurationSessionFactory factory, IRemoteSystemAccessInformation accessInformation, string overridePassword, CancellationToken cancellationToken = default)
        {
            // Create a copy of the access information but use the override
            // password instead of the cached password.
            // The password will be cached after the session is created.
            var accessInformationPasswordOverride = new SimpleRemoteSystemAccessInformation(
                accessInformation.Addresses,
                accessInformation.UserName,
                overridePassword,
                accessInformation.Identifier);

            // If session creation throws, for example on a rejected password, the next line never
            // runs, so the cached password stays unchanged.
            var session = await factory.CreateSystemSessionAsync(accessInformationPasswordOverride, cancellationToken);

            // If the password didn't fail, cache it in the access information for the next time.
            accessInformation.Password = overridePassword;

            // The returned session was created from the copy, not from the caller's access
            // information.
            return session;
        }
    }
}
