using System;
using System.Threading.Tasks;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// An SSH session to a target, for the commands System Configuration does not offer.
    /// </summary>
    internal interface ISshSession : IDisposable
    {
        /// <summary>
        /// Logs in with the current credentials unless already logged in.
        /// </summary>
        Task LoginAsync(int timeoutSeconds);

        /// <summary>
        /// Runs a shell command on the target, logging in first if needed.
        /// </summary>
        /// <param name="command"> The command line. </param>
        /// <param name="timeoutSeconds"> How long the command may run. </param>
        /// <param name="captureStandardOut"> Whether the command's output is returned. </param>
        /// <param name="throwOnError"> Whether a nonzero exit code throws instead of being returned. </param>
        Task<SshCommandResult> RunSshCommandAsync(string command, int timeoutSeconds, bool captureStandardOut, bool throwOnError);

        /// <summary>
        /// Uses new credentials from the next login on.
        /// </summary>
        void Reinitialize(string userName, string password);

        /// <summary>
        /// Uses the credentials of a freshly formatted target from the next login on.
        /// </summary>
        void ReinitializeWithFactoryDefaults();
    }
}
