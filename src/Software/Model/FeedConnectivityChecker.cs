/*
 * Checks whether a package feed is reachable from a remote target and from the host, and finds a
 * host address the target can route to. InitializeIfNeededAsync logs in the SSH session that
 * TestTargetAccessAsync later uses to run curl on the target, while host access goes over HTTP.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.ExecutiveSystemFacade;
using NationalInstruments.SystemConfiguration;
using HttpClient = System.Net.Http.HttpClient;
using HttpCompletionOption = System.Net.Http.HttpCompletionOption;
using Uri = System.Uri;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal sealed class FeedConnectivityChecker : IFeedConnectivityChecker
    {
        /// <summary>
        /// Used when the native lookup succeeds but returns no host address.
        /// </summary>
        private const int NoConnectionErrorCode = -2147220305;

        private readonly ISshSession _sshSession;
        private readonly string _targetAddress;

        public FeedConnectivityChecker(string ipAddress, ISshSession sshSession)
        {
            _targetAddress = ipAddress;
            _sshSession = sshSession;
        }

        public Task InitializeIfNeededAsync(int timeoutSeconds)
        {
            return _sshSession.LoginAsync(timeoutSeconds);
        }

        public async Task<bool> TestTargetAccessAsync(string feedLocation, int timeoutSeconds)
        {
            var packagesUrl = $"{feedLocation.TrimEnd('/')}/Packages";
            var command = $"curl -LIsf -m {timeoutSeconds} {QuoteForShell(packagesUrl)}";
            // The SSH timeout is one second longer so curl's own timeout ends first.
            var result = await _sshSession.RunSshCommandAsync(command, timeoutSeconds + 1, false, false);
            return result.ExitCode == 0;
        }

        public async Task<bool> TestHostAccessAsync(HttpClient httpClient, string feedLocation, CancellationToken cancellationToken)
        {
            // Only the headers are awaited, and only status 200 counts as reachable.
            using (var response = await httpClient.GetAsync(new Uri(feedLocation), HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                return response.StatusCode == HttpStatusCode.OK;
        }

        public string FindRoutableHostAddressForTarget()
        {
            var result = NativeMethods.mxrcIsOnSameSubnetAsHost(_targetAddress, out var hostAddress);
            if (result >= 0 && !string.IsNullOrEmpty(hostAddress))
                return hostAddress;

            // Any unexpected result is passed along rather than replaced by the no-connection error.
            throw new SystemConfigurationException(null, (ErrorCode)(result < 0 ? result : NoConnectionErrorCode));
        }

        private static string QuoteForShell(string value)
        {
            // Example: it's becomes 'it'\''s', closing the quote around an escaped apostrophe.
            return "'" + value.Replace("'", "'\\''") + "'";
        }
    }
}
