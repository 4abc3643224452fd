/*
 * Works out whether a target can reach its package feeds directly or only through this host, and
 * runs a local web server that serves those feeds when needed. InitializeAsync queries
 * accessibility and sets which connection sources are possible, the unreachable feed URIs and
 * three aggregate accessibility values. EnsureFeedsConnectedAsync then either accepts the direct
 * target connection, or checks the port, redirects the target's feeds to a host endpoint, starts
 * the server and queries again, rolling back if any feed is still unreachable. IsHostingFeeds is
 * the shared state that blocks re-initialization and a second start. Disposing the model also
 * disposes the feed host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal sealed class OfflineFeedModel : Disposable
    {
        /// <summary>
        /// TrySetPort accepts only ports in this inclusive range, so anything below 1024 is
        /// rejected.
        /// </summary>
        private const int MinimumPortValue = 1024;
        private const int MaximumPortValue = 65535;
        private readonly IFeedAccessor _feedAccessor;
        private readonly IFeedHost _feedHost;

        /// <summary>
        /// Starts as a default configuration and is replaced as a whole by
        /// UpdateInstalledFeedConfiguration. Each accessibility query receives it, so update it
        /// before InitializeAsync.
        /// </summary>
        public FeedConfiguration InstalledFeedConfiguration { get; private set; } = new FeedConfiguration();

        public OfflineFeedModel(IFeedAccessor feedAccessor, IFeedHost feedHost)
        {
            _feedAccessor = feedAccessor;
            _feedHost = feedHost;
            // The constructor seeds Port from the host's recommended port. The setter or
            // TrySetPort can override it before EnsureFeedsConnectedAsync builds the endpoint.
            Port = _feedHost.FindRecommendedPort();
        }

        /// <summary>
        /// A flags value. It starts as None or TargetConnection, and HostRepository or HostProxy
        /// are OR'd in only when a web server is installed.
        /// </summary>
        public FeedConnectionSources PossibleFeedConnectionSources { get; private set; }

        public IEnumerable<string> InaccessibleFeedUris { get; private set; }

        internal FeedConnectionSources FeedConnectionSource { get; private set; }

        public int Port { get; set; }

        public bool CanTargetAccessAnyFeedUsingHost => _feedAccessor.AllFeeds.Any(f => f.CanTargetAccessFeedUsingHost);

        public bool IsHostingFeeds { get; private set; }

        public FeedAccessibility AggregateTargetAccessibility { get; private set; }

        public FeedAccessibility AggregateHostProxyAccessibility { get; private set; }

        public FeedAccessibility AggregateHostRepositoryAccessibility { get; private set; }

        public async Task InitializeAsync()
        {
            if (IsHostingFeeds)
            {
                throw new InvalidOperationException("Cannot re-initialize while hosting feeds.");
            }

            // GetInaccessibleFeeds is read only after this query completes. Its aggregate result
            // becomes AggregateTargetAccessibility.
            var result = await _feedAccessor.QueryAccessibilityWithCleanupIfNeededAsync(_feedHost, InstalledFeedConfiguration, CancellationToken.None);
            var inaccessibleFeedsUsingHost = _feedAccessor.GetInaccessibleFeeds().ToList();
            // A direct target connection counts as possible only when no feed is inaccessible. For
            // example, one unreachable feed gives None here, and host sources may then be added.
            PossibleFeedConnectionSources = inaccessibleFeedsUsingHost.Any() ? FeedConnectionSources.None : FeedConnectionSources.TargetConnection;

            if (_feedHost.IsWebServerInstalled)
            {
                PossibleFeedConnectionSources |= CalculateCanInstallUsingHostRepository(inaccessibleFeedsUsingHost)
                    ? FeedConnectionSources.HostRepository
                    : FeedConnectionSources.None;
                PossibleFeedConnectionSources |= CalculateCanInstallUsingProxy(inaccessibleFeedsUsingHost)
                    ? FeedConnectionSources.HostProxy
                    : FeedConnectionSources.None;
                // With a web server installed, a feed is reported only if the target cannot reach
                // it even through the host. Without one, reachability of the active feed decides.
                InaccessibleFeedUris = inaccessibleFeedsUsingHost.Where(f => !f.CanTargetAccessFeedUsingHost).Select(f => f.ActiveFeed.Uri).ToList();
            }
            else
            {
                InaccessibleFeedUris = inaccessibleFeedsUsingHost.Where(f => !f.CanTargetAccessActiveFeed).Select(f => f.ActiveFeed.Uri).ToList();
            }

            AggregateTargetAccessibility = result;
            AggregateHostRepositoryAccessibility = CalculateAggregateAccessibility(f => f.ExistsInHostRepository);
            AggregateHostProxyAccessibility = CalculateAggregateAccessibility(f => f.CanHostProxyOriginalFeed);
        }

        /// <summary>
        /// For example, with three feeds, a predicate true for one gives Some and true for none
        /// gives None. An empty AllFeeds gives All, because All is true on an empty sequence.
        /// </summary>
        private FeedAccessibility CalculateAggregateAccessibility(Func<FeedRedirectPair, bool> accessibilityPredicate)
        {
            var feeds = _feedAccessor.AllFeeds;
            var all = feeds.All(accessibilityPredicate);
            var any = feeds.Any(accessibilityPredicate);

            if (!all)
            {
                return any
                    ? FeedAccessibility.Some
                    : FeedAccessibility.None;
            }

            return FeedAccessibility.All;
        }

        /// <summary>
        /// When some feeds are inaccessible, every one of them must exist in the host repository.
        /// Otherwise, one feed anywhere in the repository is enough.
        /// </summary>
        private bool CalculateCanInstallUsingHostRepository(IEnumerable<FeedRedirectPair> inaccessibleFeeds)
        {
            return inaccessibleFeeds.Any()
                ? inaccessibleFeeds.All(f => f.ExistsInHostRepository)
                : _feedAccessor.AllFeeds.Any(f => f.ExistsInHostRepository);
        }

        /// <summary>
        /// Uses the same rule as the repository check, but a proxy is also allowed when the
        /// dist-feed exception below applies.
        /// </summary>
        private bool CalculateCanInstallUsingProxy(List<FeedRedirectPair> inaccessibleFeeds)
        {
            return inaccessibleFeeds.Any()
                ? inaccessibleFeeds.All(f => f.CanHostProxyOriginalFeed) || CanProxyDistFeedForSystemWithoutImage(inaccessibleFeeds)
                : _feedAccessor.AllFeeds.Any(f => f.CanHostProxyOriginalFeed);
        }

        private bool CanProxyDistFeedForSystemWithoutImage(List<FeedRedirectPair> inaccessibleFeeds)
        {
            // True only when no base system image version is set (null or empty) and some
            // inaccessible feed originally named "NI-dist" can be proxied.
            return string.IsNullOrEmpty(InstalledFeedConfiguration.BaseSystemImageVersion) && inaccessibleFeeds.Any(f => f.OriginalFeed.Name == "NI-dist" && f.CanHostProxyOriginalFeed);
        }

        /// <summary>
        /// Adopts an already running server as hosting both host sources. After this,
        /// InitializeAsync throws, and EnsureFeedsConnectedAsync throws WebServerAlreadyRunning.
        /// </summary>
        public void InitializeForExistingServerInstance()
        {
            IsHostingFeeds = _feedHost.IsWebServerRunning;
            FeedConnectionSource = _feedHost.IsWebServerRunning ? FeedConnectionSources.HostProxy | FeedConnectionSources.HostRepository : FeedConnectionSources.None;
        }

        public void UpdateInstalledFeedConfiguration(string baseSystemImageVersion, string currentProgrammingEnvironmentFeedName)
        {
            InstalledFeedConfiguration = new FeedConfiguration(baseSystemImageVersion, currentProgrammingEnvironmentFeedName);
        }

        public bool TrySetPort(string portString)
        {
            // For example, "8080" is accepted, while "80", "70000" and "abc" return false and
            // leave Port unchanged.
            if (!int.TryParse(portString, out int port) || port < MinimumPortValue || port > MaximumPortValue)
            {
                return false;
            }

            Port = port;
            return true;
        }

        public async Task<bool> EnsureFeedsConnectedAsync(FeedConnectionSources source, bool isInteractive)
        {
            if (IsHostingFeeds)
            {
                throw new FeedHostException(FeedHostReturnCode.WebServerAlreadyRunning);
            }

            // A direct connection needs no server, so it records the source and reports success
            // without querying accessibility.
            if (source == FeedConnectionSources.TargetConnection)
            {
                FeedConnectionSource = source;
                return true;
            }

            // Pairs the host address routable from the target with Port, and checks the port
            // before any target feed is modified.
            var serverAddress = new IPEndPoint(_feedAccessor.FindRoutableHostAddressForTarget(), Port);
            if (_feedHost.GetPortStatus(serverAddress).HasFlag(PortRestrictions.InUse))
            {
                throw new FeedHostException(FeedHostReturnCode.PortInUse);
            }
            bool useLocalRepository = source == FeedConnectionSources.HostRepository;
            var remoteFeedUris = await RedirectFeedsToHostAddressAsync(serverAddress, source);
            // These are set before the server starts. If StartServerAsync throws, IsHostingFeeds
            // stays true, so StopHostingFeedsAsync still stops the server and cleans up the
            // redirected feeds.
            FeedConnectionSource = source;
            IsHostingFeeds = true;

            await _feedHost.StartServerAsync(serverAddress, remoteFeedUris, useLocalRepository, isInteractive);
            var targetAccessibility = await _feedAccessor.QueryFeedAccessibilityAsync(_feedHost, InstalledFeedConfiguration, CancellationToken.None);
            // After hosting, these are the original URIs rather than the redirected active ones.
            InaccessibleFeedUris = _feedAccessor.GetInaccessibleFeeds().Select(f => f.OriginalFeed.Uri).ToList();
            var allFeedsAccessible = targetAccessibility == FeedAccessibility.All;

            // A partial result is rolled back: the server is stopped, the feeds are cleaned up,
            // and false is returned.
            if (!allFeedsAccessible)
            {
                await StopHostingFeedsAsync();
            }

            return allFeedsAccessible;
        }

        /// <summary>
        /// Repository mode returns no remote URIs. Proxy mode returns the active URIs of
        /// inaccessible feeds already pointing at this endpoint, plus the feeds reported as missing
        /// from the repository. The Concat result is deferred until enumerated.
        /// </summary>
        private async Task<IEnumerable<string>> RedirectFeedsToHostAddressAsync(IPEndPoint serverAddress, FeedConnectionSources source)
        {
            if (source == FeedConnectionSources.HostRepository)
            {
                await _feedAccessor.ModifyTargetFeedsForLocalRepositoryAsync(serverAddress, _feedHost, InstalledFeedConfiguration);
                return Enumerable.Empty<string>();
            }

            var feedsNotExistingInRepository = await _feedAccessor.ModifyTargetFeedsForProxyAsync(serverAddress, _feedHost);
            return _feedAccessor.GetInaccessibleFeeds()
                .Where(f => f.IsRedirectedTo(serverAddress))
                .Select(f => f.ActiveFeed.Uri)
                .Concat(feedsNotExistingInRepository);
        }

        /// <summary>
        /// Reapplies redirection only while hosting and only when some feed is inaccessible,
        /// reusing the stored source and Port. The returned URIs are discarded because the server
        /// is already running.
        /// </summary>
        public async Task RedirectFeedsToFeedHostAsync()
        {
            if (!IsHostingFeeds)
            {
                return;
            }

            var feedAccessibility = await _feedAccessor.QueryFeedAccessibilityAsync(_feedHost, InstalledFeedConfiguration, CancellationToken.None);
            if (feedAccessibility != FeedAccessibility.All)
            {
                var serverAddress = new IPEndPoint(_feedAccessor.FindRoutableHostAddressForTarget(), Port);
                await RedirectFeedsToHostAddressAsync(serverAddress, FeedConnectionSource);
            }
        }

        public async Task StopHostingFeedsAsync()
        {
            if (!IsHostingFeeds)
            {
                return;
            }
            // The flag is cleared before cleanup, so the model no longer counts as hosting even if
            // cleanup or the final query throws. The last query's result is discarded.
            _feedHost.StopServer();
            IsHostingFeeds = false;
            await CleanupTargetFeedsAsync();
            await _feedAccessor.QueryFeedAccessibilityAsync(_feedHost, InstalledFeedConfiguration, CancellationToken.None);
        }

        /// <summary>
        /// A SystemConfigurationException is ignored so that stopping still completes, while other
        /// exceptions propagate to the caller.
        /// </summary>
        private async Task CleanupTargetFeedsAsync()
        {
            try
            {
                await _feedAccessor.CleanupTargetFeedsAsync();
            }
            catch (SystemConfigurationException)
            {
            }
        }

        /// <summary>
        /// The model disposes the feed host it was given, but not the feed accessor.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            _feedHost.Dispose();
            base.DisposeManagedResources();
        }
    }
}
