/*
 * Holds one SSH connection to a target, opened at the first login or command and reused after
 * that. Reinitializing replaces the credentials and drops the connection, so the next login
 * connects again with the new ones. Each command logs in first, then runs, and can either throw on
 * a nonzero exit code or return that code.
 */
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// An SSH session to a target through the target's SSH server.
    /// </summary>
    internal sealed class SshSession : Disposable, ISshSession
    {
        /// <summary>
        /// Paired with an empty password as the credentials of a freshly formatted target.
        /// </summary>
        private const string FactoryDefaultUserName = "admin";

        private readonly string _address;
        private string _userName;
        private string _password;
        private TargetSshConnection _connection;

        public SshSession(string address, string userName, string password)
        {
            _address = address;
            Reinitialize(userName, password);
        }

        public async Task LoginAsync(int timeoutSeconds)
        {
            if (_connection == null)
            {
                _connection = await TargetSshConnection.ConnectAsync(_address, _userName, _password, timeoutSeconds);
            }
        }

        public async Task<SshCommandResult> RunSshCommandAsync(string command, int timeoutSeconds, bool captureStandardOut, bool throwOnError)
        {
            await LoginAsync(timeoutSeconds);
            var (exitCode, standardOut) = await _connection.RunAsync(command, timeoutSeconds);
            if (throwOnError && exitCode != 0)
            {
                throw new SystemConfigurationException($"'{command}' failed on {_address} (exit code {exitCode})");
            }
            // When captureStandardOut is false, the result keeps the exit code and carries an
            // empty string as its output.
            return new SshCommandResult(exitCode, captureStandardOut ? standardOut : string.Empty);
        }

        public void Reinitialize(string userName, string password)
        {
            _userName = userName;
            _password = password;
            // Clearing the connection makes the next LoginAsync connect again with the credentials
            // just set.
            _connection = null;
        }

        public void ReinitializeWithFactoryDefaults()
        {
            Reinitialize(FactoryDefaultUserName, string.Empty);
        }
    }
}
