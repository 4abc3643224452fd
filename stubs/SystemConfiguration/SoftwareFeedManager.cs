// Stand-in for the host's software feed manager: the package feeds configured on a system, kept in
// the system's "feeds" array of the stand-in state ({ "name", "uri", "enabled", "trusted" }).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.StandIn;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemConfiguration
{
    internal sealed class SoftwareFeedManager
    {
        private readonly SystemConfigurationSession _session;

        internal SoftwareFeedManager(SystemConfigurationSession session)
        {
            _session = session;
        }

        private JArray Feeds => _session.State["feeds"] as JArray ?? (JArray)(_session.State["feeds"] = new JArray());

        public Task<IEnumerable<SoftwareFeed>> GetSoftwareFeedsAsync()
        {
            lock (StandInNetwork.Current.Lock)
            {
                return Task.FromResult<IEnumerable<SoftwareFeed>>(Feeds.OfType<JObject>().Select(ToFeed).ToList());
            }
        }

        public Task AddFeedAsync(SoftwareFeed feed)
        {
            lock (_session.Change())
            {
                Validate(feed);
                if (Find(feed.Name) != null)
                {
                    throw new SystemConfigurationException(null, ErrorCode.FEED_ALREADY_EXISTS);
                }
                Feeds.Add(ToJson(feed));
            }
            return Task.CompletedTask;
        }

        public Task ModifyFeedAsync(string feedName, SoftwareFeed feed)
        {
            lock (_session.Change())
            {
                Validate(feed);
                var existing = Find(feedName) ?? throw new SystemConfigurationException(null, ErrorCode.FEED_DOES_NOT_EXIST);
                if (feed.Name != feedName && Find(feed.Name) != null)
                {
                    throw new SystemConfigurationException(null, ErrorCode.FEED_ALREADY_EXISTS);
                }
                existing.Replace(ToJson(feed));
            }
            return Task.CompletedTask;
        }

        public Task RemoveFeedAsync(string feedName)
        {
            lock (_session.Change())
            {
                (Find(feedName) ?? throw new SystemConfigurationException(null, ErrorCode.FEED_DOES_NOT_EXIST)).Remove();
            }
            return Task.CompletedTask;
        }

        public async Task SetFeedEnabledAsync(string feedName, bool isEnabled)
        {
            var feed = (await GetSoftwareFeedsAsync()).FirstOrDefault(f => f.Name == feedName)
                ?? throw new SystemConfigurationException(null, ErrorCode.FEED_DOES_NOT_EXIST);
            await ModifyFeedAsync(feedName, new SoftwareFeed(feed.Name, feed.Uri, isEnabled, feed.IsTrusted));
        }

        private JObject Find(string name) => Feeds.OfType<JObject>().FirstOrDefault(f => (string)f["name"] == name);

        private static void Validate(SoftwareFeed feed)
        {
            if (string.IsNullOrWhiteSpace(feed.Name) || !Uri.TryCreate(feed.Uri, UriKind.Absolute, out _))
            {
                throw new SystemConfigurationException("A feed needs a name and an absolute URI.", ErrorCode.INVALID_ARG);
            }
        }

        internal static SoftwareFeed ToFeed(JObject json) =>
            new SoftwareFeed((string)json["name"], (string)json["uri"], (bool?)json["enabled"] ?? true, (bool?)json["trusted"] ?? false);

        private static JObject ToJson(SoftwareFeed feed) =>
            new JObject { ["name"] = feed.Name, ["uri"] = feed.Uri, ["enabled"] = feed.IsEnabled, ["trusted"] = feed.IsTrusted };
    }
}
