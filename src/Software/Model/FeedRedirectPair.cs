using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
  /// <summary>
  /// An object for keeping track of active / original but similar feeds, typically with the purpose of redirecting a feed to another host.
  /// </summary>
  internal sealed class FeedRedirectPair : IEquatable<FeedRedirectPair>
  {
    public FeedRedirectPair(SoftwareFeed feed)
    {
      // Feeds named with this prefix count as already redirected, pointing at the host in their
      // own URI.
      bool isHosted = feed.Name.StartsWith("ni-hosted-");

      IsRedirected = isHosted;
      IsHostedFeed = isHosted;
      if (isHosted)
      {
        // Null when the URI host is not a literal IP address, so IsRedirectedTo can be false even
        // though IsRedirected is true.
        RedirectHostEndpoint = GetRedirectAddress(feed.Uri);
      }

      ActiveFeed = feed;
      OriginalFeed = feed;
    }

    public FeedRedirectPair(SoftwareFeed originalFeed, SoftwareFeed redirectFeed)
    {
      IsRedirected = true;
      RedirectHostEndpoint = GetRedirectAddress(redirectFeed.Uri);
      ActiveFeed = redirectFeed;
      OriginalFeed = originalFeed;
    }

    /// <summary>
    /// Copies the identity of an existing pair and attaches fresh access results; the flags are
    /// only set here and default to false otherwise.
    /// </summary>
    public FeedRedirectPair(FeedRedirectPair feedPair, bool canTargetAccessActiveFeed, bool canHostProxyOriginalFeed, bool existsInHostRepository)
    {
      IsRedirected = feedPair.IsRedirected;
      IsHostedFeed = feedPair.IsHostedFeed;
      RedirectHostEndpoint = feedPair.RedirectHostEndpoint;
      ActiveFeed = feedPair.ActiveFeed;
      OriginalFeed = feedPair.OriginalFeed;

      CanTargetAccessActiveFeed = canTargetAccessActiveFeed;
      CanHostProxyOriginalFeed = canHostProxyOriginalFeed;
      ExistsInHostRepository = existsInHostRepository;
    }

    /// <summary>
    /// Determines if a feed is redirecting to use the feed host.
    /// </summary>
    public bool IsRedirected { get; }

    public bool IsHostedFeed { get; }

    /// <summary>
    /// The IPEndPoint where the proxy will redirect.
    /// </summary>
    public IPEndPoint RedirectHostEndpoint { get; }

    public SoftwareFeed ActiveFeed { get; }

    public SoftwareFeed OriginalFeed { get; }

    /// <summary>
    /// Determines if the original feed would work without proxy assistance by connecting to the ActiveFeed uri.
    /// </summary>
    public bool CanTargetAccessActiveFeed { get; }

    /// <summary>
    /// Determines if the host feed contains the file to be redirected.
    /// </summary>
    public bool CanHostProxyOriginalFeed { get; }

    /// <summary>
    /// True if the feed exists in the host repository.
    /// </summary>
    public bool ExistsInHostRepository { get; }

    public bool CanTargetAccessFeedUsingHost => CanHostProxyOriginalFeed || ExistsInHostRepository;

    /// <summary>
    /// Only plain http originals can go through the proxy; https feeds never match.
    /// </summary>
    public bool SupportsRedirect => _httpRegex.IsMatch(OriginalFeed.Uri);

    public bool IsRedirectedTo(IPEndPoint ipEndpoint)
    {
      return IsRedirected && ipEndpoint.Equals(RedirectHostEndpoint);
    }

    public bool IsRedirectedTo(IPAddress ipAddress)
    {
      if (IsRedirected)
      {
        return ipAddress.Equals(RedirectHostEndpoint?.Address);
      }

      return false;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as FeedRedirectPair);
    }

    /// <summary>
    /// Equality and hash ignore the redirect endpoint and access flags, so pairs differing only in
    /// those collide in sets.
    /// </summary>
    public bool Equals(FeedRedirectPair other)
    {
      return other != null
        && ActiveFeed.Equals(other.ActiveFeed)
        && OriginalFeed.Equals(other.OriginalFeed);
    }

    public override int GetHashCode()
    {
      return HashCodeHelper.CombineHashCodes(ActiveFeed.GetHashCode(),OriginalFeed.GetHashCode());
    }

    /// <summary>
    /// Returns null rather than throwing for malformed URIs or host names, since only a literal
    /// address can form an endpoint.
    /// </summary>
    private static IPEndPoint GetRedirectAddress(string redirectedFeedUri)
    {
      // example uri: "http://10.0.0.4:9000/takeme2devbox"
      if (!Uri.TryCreate(redirectedFeedUri, UriKind.Absolute, out Uri feedUri))
      {
        return null;
      }

      if (!IPAddress.TryParse(feedUri.Host, out IPAddress ipAddress))
      {
        return null;
      }

      return new IPEndPoint(ipAddress, feedUri.Port);
    }

    private static readonly Regex _httpRegex = new Regex(@"http://");
  }

  internal static class FeedAccessorExtensions
  {
    internal static IEnumerable<FeedRedirectPair> GetInaccessibleFeeds(this IFeedAccessor accessor)
    {
      // Pairs whose access was never evaluated report false and so are listed as inaccessible.
      return accessor.AllFeeds.Where(f => !f.CanTargetAccessActiveFeed);
    }
  }
}
