using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Provides access to specific feed operations, such as determining if a feed can be resolved.
    /// </summary>
    internal interface IFeedAccessor
    {
        /// <summary>
        /// Gets a collection containing all of the configured feeds.
        /// </summary>
        IReadOnlyCollection<FeedRedirectPair> AllFeeds { get; }

        /// <summary>
        /// Determines how many of the feeds for the given feed host are accessible.
        /// </summary>
        /// <param name="feedHost">
        /// The host to connect with to resolve feed location. It is not disposed
        /// by this object, and stays usable after the call.
        /// </param>
        /// <param name="feedConfiguration"> The configuration for connecting to the feeds. </param>
        /// <param name="cancellationToken"> Allows the caller to cancel the operation. </param>
        Task<FeedAccessibility> QueryFeedAccessibilityAsync(IFeedHost feedHost, FeedConfiguration feedConfiguration, CancellationToken cancellationToken);
 
        /// <summary>
        /// Determines how many of the feeds  for the given feed host are accessible.  Additionally, will clean up
        /// proxied feed resources if necessary.
        /// </summary>
        /// <param name="feedHost">
        /// The host to connect with to resolve feed location. It is not disposed
        /// by this object, and stays usable after the call.
        /// </param>
        /// <param name="feedConfiguration"> The configuration for connecting to the feeds. </param>
        /// <param name="cancellationToken"> Allows the caller to cancel the operation. </param>
        Task<FeedAccessibility> QueryAccessibilityWithCleanupIfNeededAsync(IFeedHost feedHost, FeedConfiguration feedConfiguration, CancellationToken cancellationToken);

        /// <summary>
        /// Locates a routable host address for the target to use when connecting with the host.
        /// </summary>
        System.Net.IPAddress FindRoutableHostAddressForTarget();

        /// <summary>
        /// Modifies the given feed URIs to use a proxied feed.
        /// </summary>
        /// <param name="redirectAddress"> The address to modify the URI to. </param>
        /// <param name="feedHost"> The host that contains the resources located at the modified URIs. </param>
        Task<IEnumerable<string>> ModifyTargetFeedsForProxyAsync(System.Net.IPEndPoint redirectAddress, IFeedHost feedHost);

        /// <summary>
        /// Modifies the current location for feeds to the local repository.
        /// </summary>
        /// <param name="redirectAddress"> The address to modify the URI to. </param>
        /// <param name="feedHost"> The host that contains the resources located at the modified URIs. </param>
        /// <param name="feedConfiguration"> The configuration for connecting to the feeds. </param>
        Task<IEnumerable<string>> ModifyTargetFeedsForLocalRepositoryAsync(System.Net.IPEndPoint redirectAddress, IFeedHost feedHost, FeedConfiguration feedConfiguration);

        /// <summary>
        /// Restore the target to use the original feed locations.
        /// Does not close the feed host, all additional non target resources will be unresolvable.
        /// </summary>
        Task CleanupTargetFeedsAsync();
    }
}
