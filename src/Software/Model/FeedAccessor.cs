using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Reads a target's feeds, checks which of them the target and this computer reach, and
    /// redirects them through the feed host. A redirected feed is added to the target as
    /// "ni-hosted-[name]" next to its original, which is disabled until the feeds are restored.
    /// </summary>
    internal sealed class FeedAccessor : IFeedAccessor
    {
        private const string HostedFeedPrefix = "ni-hosted-";
        private const string PackagesFileName = "Packages";
        private const int AccessTimeoutSeconds = 10;

        private static readonly HttpClient _hostHttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(AccessTimeoutSeconds) };

        private readonly SoftwareFeedManager _feedManager;
        private readonly IFeedConnectivityChecker _connectivityChecker;
        private readonly ISystemUtilities _systemUtilities;

        /// <summary>
        /// The session and SSH session are those the connectivity checker and feed manager work
        /// through; the feed host passed to the methods is not disposed here.
        /// </summary>
        public FeedAccessor(SoftwareFeedManager feedManager, IFeedConnectivityChecker connectivityChecker, ISystemConfigurationSession session, ISshSession sshSession, ISystemUtilities systemUtilities)
        {
            _feedManager = feedManager;
            _connectivityChecker = connectivityChecker;
            _systemUtilities = systemUtilities;
        }

        public IReadOnlyCollection<FeedRedirectPair> AllFeeds { get; private set; } = Array.Empty<FeedRedirectPair>();

        public async Task<FeedAccessibility> QueryFeedAccessibilityAsync(IFeedHost feedHost, FeedConfiguration feedConfiguration, CancellationToken cancellationToken)
        {
            await _connectivityChecker.InitializeIfNeededAsync(AccessTimeoutSeconds);
            var feeds = new List<FeedRedirectPair>();
            foreach (var pair in await GetEnabledFeedPairsAsync())
            {
                var canTargetAccessActiveFeed = await _connectivityChecker.TestTargetAccessAsync(pair.ActiveFeed.Uri, AccessTimeoutSeconds);
                var canHostProxyOriginalFeed = pair.SupportsRedirect && await CanHostAccessAsync(pair.OriginalFeed.Uri, cancellationToken);
                var existsInHostRepository = feedHost.DoesFeedUriExistInLocalRepository(pair.OriginalFeed.Uri, feedConfiguration);
                feeds.Add(new FeedRedirectPair(pair, canTargetAccessActiveFeed, canHostProxyOriginalFeed, existsInHostRepository));
            }
            AllFeeds = feeds;

            if (feeds.All(f => f.CanTargetAccessActiveFeed))
            {
                return FeedAccessibility.All;
            }
            return feeds.Any(f => f.CanTargetAccessActiveFeed) ? FeedAccessibility.Some : FeedAccessibility.None;
        }

        /// <summary>
        /// Feeds still redirected to a feed host that no longer runs are restored before the query.
        /// </summary>
        public async Task<FeedAccessibility> QueryAccessibilityWithCleanupIfNeededAsync(IFeedHost feedHost, FeedConfiguration feedConfiguration, CancellationToken cancellationToken)
        {
            if (!feedHost.IsWebServerRunning && (await GetEnabledFeedPairsAsync()).Any(f => f.IsRedirected))
            {
                await CleanupTargetFeedsAsync();
            }
            return await QueryFeedAccessibilityAsync(feedHost, feedConfiguration, cancellationToken);
        }

        public IPAddress FindRoutableHostAddressForTarget()
        {
            return IPAddress.Parse(_connectivityChecker.FindRoutableHostAddressForTarget());
        }

        /// <summary>
        /// Redirects the plain-http feeds the target cannot reach through the feed host's relay, and
        /// returns their relayed URIs.
        /// </summary>
        public async Task<IEnumerable<string>> ModifyTargetFeedsForProxyAsync(IPEndPoint redirectAddress, IFeedHost feedHost)
        {
            var replacedFeeds = AllFeeds.Where(f => !f.IsRedirected && !f.CanTargetAccessActiveFeed && f.SupportsRedirect).ToList();
            var proxyUris = feedHost.GenerateProxyFeedUris(redirectAddress, replacedFeeds.Select(f => f.OriginalFeed.Uri)).ToList();
            var redirectedFeeds = new List<FeedRedirectPair>();
            for (int i = 0; i < replacedFeeds.Count; i++)
            {
                var originalFeed = replacedFeeds[i].OriginalFeed;
                var hostedFeed = new SoftwareFeed(HostedFeedPrefix + originalFeed.Name, proxyUris[i], true, originalFeed.IsTrusted);
                await _feedManager.AddFeedAsync(hostedFeed);
                await _feedManager.SetFeedEnabledAsync(originalFeed.Name, false);
                redirectedFeeds.Add(new FeedRedirectPair(originalFeed, hostedFeed));
            }
            AllFeeds = AllFeeds.Except(replacedFeeds).Concat(redirectedFeeds).ToList();
            return proxyUris;
        }

        /// <summary>
        /// Replaces the feeds the target cannot reach but this computer's local repository holds by
        /// the local repository's feeds, served by the feed host, and returns their URIs.
        /// </summary>
        public async Task<IEnumerable<string>> ModifyTargetFeedsForLocalRepositoryAsync(IPEndPoint redirectAddress, IFeedHost feedHost, FeedConfiguration feedConfiguration)
        {
            var replacedFeeds = AllFeeds.Where(f => !f.IsRedirected && !f.CanTargetAccessActiveFeed && f.ExistsInHostRepository).ToList();
            foreach (var replacedFeed in replacedFeeds)
            {
                // A disabled hosted feed under the original's name tells a later cleanup which original to enable.
                var originalFeed = replacedFeed.OriginalFeed;
                await _feedManager.AddFeedAsync(new SoftwareFeed(HostedFeedPrefix + originalFeed.Name, originalFeed.Uri, false, originalFeed.IsTrusted));
                await _feedManager.SetFeedEnabledAsync(originalFeed.Name, false);
            }
            var repositoryUris = feedHost.GenerateLocalRepositoryFeedUris(redirectAddress, feedConfiguration).ToList();
            var hostedFeeds = new List<FeedRedirectPair>();
            foreach (var uri in repositoryUris)
            {
                var hostedFeed = new SoftwareFeed(HostedFeedPrefix + new Uri(uri).AbsolutePath.Trim('/').Replace('/', '-'), uri, true, _systemUtilities.IsDistFeedTrusted);
                await _feedManager.AddFeedAsync(hostedFeed);
                hostedFeeds.Add(new FeedRedirectPair(hostedFeed));
            }
            AllFeeds = AllFeeds.Except(replacedFeeds).Concat(hostedFeeds).ToList();
            return repositoryUris;
        }

        /// <summary>
        /// Removes every hosted feed and enables the originals they replaced again: each original
        /// is named by a hosted feed, "ni-hosted-[name]", left on the target by the redirection.
        /// </summary>
        public async Task CleanupTargetFeedsAsync()
        {
            var feeds = (await _feedManager.GetSoftwareFeedsAsync()).ToList();
            var replacedFeedNames = new HashSet<string>();
            foreach (var hostedFeed in feeds.Where(f => f.Name.StartsWith(HostedFeedPrefix, StringComparison.Ordinal)))
            {
                await _feedManager.RemoveFeedAsync(hostedFeed.Name);
                replacedFeedNames.Add(hostedFeed.Name.Substring(HostedFeedPrefix.Length));
            }
            foreach (var originalFeed in feeds.Where(f => replacedFeedNames.Contains(f.Name)))
            {
                await _feedManager.SetFeedEnabledAsync(originalFeed.Name, true);
            }
        }

        /// <summary>
        /// Pairs each enabled feed with the original a hosted feed replaces, when that original exists.
        /// </summary>
        private async Task<IReadOnlyList<FeedRedirectPair>> GetEnabledFeedPairsAsync()
        {
            var feeds = (await _feedManager.GetSoftwareFeedsAsync()).ToList();
            return feeds.Where(f => f.IsEnabled).Select(f =>
            {
                var originalFeed = f.Name.StartsWith(HostedFeedPrefix, StringComparison.Ordinal)
                    ? feeds.FirstOrDefault(o => o.Name == f.Name.Substring(HostedFeedPrefix.Length))
                    : null;
                return originalFeed == null ? new FeedRedirectPair(f) : new FeedRedirectPair(originalFeed, f);
            }).ToList();
        }

        /// <summary>
        /// Gets whether this computer can download the feed's package list.
        /// </summary>
        private async Task<bool> CanHostAccessAsync(string feedUri, CancellationToken cancellationToken)
        {
            try
            {
                return await _connectivityChecker.TestHostAccessAsync(_hostHttpClient, $"{feedUri.TrimEnd('/')}/{PackagesFileName}", cancellationToken);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException)
            {
                return false;
            }
        }
    }
}
