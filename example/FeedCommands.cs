// Commands of the feed part: serving package feeds from this computer through the feed host's web
// server (job 10), and getting a target that cannot reach its feeds to them through this computer
// (job 11). "feed-vendor" stands for the outside world: a plain feed server the relay forwards to.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace Example
{
    /// <summary>
    /// Commands that serve package feeds from this computer and redirect a target's feeds through
    /// it. The state is kept in static fields: the feed host is created on first use, and _model is
    /// set by offline-open. offline-check, offline-connect and offline-stop dereference _model, so
    /// they must run after offline-open.
    /// </summary>
    internal static class FeedCommands
    {
        /// <summary>
        /// One client serves every feed-get, with a 10-second timeout per request.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        /// <summary>
        /// Created lazily by FeedHost(session) and shared by all the feed commands, so feed-stop
        /// and StopAsync reach the server that feed-serve started.
        /// </summary>
        private static FeedHost _feedHost;
        /// <summary>
        /// The software management model of the target opened by offline-open.
        /// </summary>
        private static SoftwareManagementModel _model;
        /// <summary>
        /// Replaced on each feed-vendor call.
        /// </summary>
        private static HttpListener _vendorServer;

        [Command("feed-port", "- the port the feed host recommends and whether it is free")]
        private static Task FeedPort(Session session, string[] args)
        {
            var port = FeedHost(session).FindRecommendedPort();
            // The port status is checked on this computer's network address, not on localhost.
            Console.WriteLine($"recommended port {port}: {FeedHost(session).GetPortStatus(Endpoint(session, port))}");
            return Task.CompletedTask;
        }

        [Command("feed-root", "<repository folder> [<base image version> <environment feed>] - uses a local repository and lists its feeds")]
        private static Task FeedRoot(Session session, string[] args)
        {
            // The variable is set for the whole process. feed-serve later checks whether it is set
            // to decide whether the local repository is served.
            Environment.SetEnvironmentVariable(SystemUtilities.LocalFeedsRootVariable, Path.GetFullPath(args[0]));
            var host = FeedHost(session);
            // With both extra arguments, the feeds are generated for that base image version and
            // environment feed. Otherwise the default configuration is used.
            var configuration = args.Length > 2 ? new FeedConfiguration(args[1], args[2]) : new FeedConfiguration();
            foreach (var uri in host.GenerateLocalRepositoryFeedUris(Endpoint(session, host.FindRecommendedPort()), configuration))
            {
                Console.WriteLine($"  feed {uri}");
            }
            return Task.CompletedTask;
        }

        [Command("feed-serve", "<port|recommended> [feed uri to relay]... - starts the feed host (with the local repository, if one is set)")]
        private static async Task FeedServe(Session session, string[] args)
        {
            var host = FeedHost(session);
            // "recommended" asks the feed host for a port. Any other value must parse as an
            // integer.
            var endpoint = Endpoint(session, args[0] == "recommended" ? host.FindRecommendedPort() : int.Parse(args[0]));
            // Each URI given after the port is turned into a feed URI on this endpoint that the
            // host relays.
            var relayedUris = host.GenerateProxyFeedUris(endpoint, args.Skip(1)).ToList();
            try
            {
                await host.StartServerAsync(endpoint, relayedUris, Environment.GetEnvironmentVariable(SystemUtilities.LocalFeedsRootVariable) != null, true);
            }
            catch (FeedHostException e)
            {
                Console.WriteLine($"feed host error: {e.ReturnCode}");
                return;
            }
            // The pid is read from the file the host writes on start.
            Console.WriteLine($"serving on {endpoint} (pid {File.ReadAllText(host.PidFilePath).Trim()}, configuration {host.ConfigurationFilePath})");
            foreach (var uri in host.GenerateLocalRepositoryFeedUris(endpoint, new FeedConfiguration()).Concat(relayedUris))
            {
                Console.WriteLine($"  feed {uri}");
            }
        }

        [Command("feed-get", "<url> - downloads a file over HTTP and prints it")]
        private static async Task FeedGet(Session session, string[] args)
        {
            // The body is printed whatever the status, so an error page shows too.
            using var response = await _httpClient.GetAsync(args[0]);
            Console.WriteLine($"HTTP {(int)response.StatusCode} {response.StatusCode}");
            // Only the first 12 lines, split on '\n', are printed.
            foreach (var line in (await response.Content.ReadAsStringAsync()).Split('\n').Take(12))
            {
                Console.WriteLine($"  {line}");
            }
        }

        [Command("feed-stop", "- stops the feed host")]
        private static Task FeedStop(Session session, string[] args)
        {
            FeedHost(session).StopServer();
            Console.WriteLine($"running: {FeedHost(session).IsWebServerRunning}");
            return Task.CompletedTask;
        }

        [Command("feed-vendor", "<folder> <port> - serves a folder as the vendor's feed server on localhost")]
        private static Task FeedVendor(Session session, string[] args)
        {
            var root = Path.GetFullPath(args[0]);
            _vendorServer = new HttpListener();
            _vendorServer.Prefixes.Add($"http://localhost:{args[1]}/");
            _vendorServer.Start();
            // The accept loop runs in the background. Each request is answered in turn until the
            // listener stops listening.
            _ = Task.Run(async () =>
            {
                while (_vendorServer.IsListening)
                {
                    var context = await _vendorServer.GetContextAsync();
                    // The unescaped URL path, minus its leading slash, is taken under the root
                    // folder. For example, "/a%20b/Packages" maps to "<root>/a b/Packages".
                    var path = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
                    // The status is 200 when the file exists and 404 otherwise. Only a GET gets
                    // the body.
                    context.Response.StatusCode = File.Exists(path) ? 200 : 404;
                    if (File.Exists(path) && context.Request.HttpMethod == "GET")
                    {
                        await context.Response.OutputStream.WriteAsync(File.ReadAllBytes(path));
                    }
                    // Closing the response ends that request before the loop accepts the next one.
                    context.Response.Close();
                }
            });
            Console.WriteLine($"vendor feeds from {root} on http://localhost:{args[1]}/");
            return Task.CompletedTask;
        }

        [Command("offline-open", "<target> <password> - opens software management of a target and lists its feeds")]
        private static async Task OfflineOpen(Session session, string[] args)
        {
            // The user is always "admin". A missing password becomes an empty string, and the
            // access information is tied to no registered system.
            var access = new SimpleRemoteSystemAccessInformation(args[0], "admin", args.ElementAtOrDefault(1) ?? string.Empty, RemoteSystemAccessIdentifier.NoSystem);
            var systemSession = await session.Get<ISystemConfigurationSessionFactory>().CreateSystemSessionAsync(access);
            _model = SoftwareManagementModel.ForSystem(access, systemSession, session.Get<IRegistry>(), session.Get<IApplicationIntegration>(), null);
            // The model must be initialized before its host name, image, environment and offline
            // feed model are read.
            await _model.InitializeAsync();
            Console.WriteLine($"{_model.Hostname} ({_model.IpAddress}): image {_model.InstalledSystemImage?.Version ?? "none"}, environment {_model.CurrentProgrammingEnvironment?.SoftwareFeed?.Name ?? "none"}, feed host port {_model.OfflineFeedModel.Port}");
            await PrintTargetFeedsAsync();
        }

        [Command("offline-check", "- checks which feeds the target and this computer reach")]
        private static async Task OfflineCheck(Session session, string[] args)
        {
            var offline = _model.OfflineFeedModel;
            // The offline feed model is initialized before its aggregate accessibility values are
            // read.
            await _model.InitializeOfflineFeedModelAsync();
            Console.WriteLine($"target reaches: {offline.AggregateTargetAccessibility}; through this computer's relay: {offline.AggregateHostProxyAccessibility}; in the local repository: {offline.AggregateHostRepositoryAccessibility}");
            Console.WriteLine($"possible sources: {offline.PossibleFeedConnectionSources}");
            PrintInaccessible(offline);
        }

        [Command("offline-connect", "<HostProxy|HostRepository|TargetConnection> [port] - redirects the target's feeds through this computer")]
        private static async Task OfflineConnect(Session session, string[] args)
        {
            var offline = _model.OfflineFeedModel;
            // The port is only changed when one is given, and TrySetPort rejects a value outside
            // its range.
            if (args.Length > 1 && !offline.TrySetPort(args[1]))
            {
                Console.WriteLine($"port {args[1]} is out of range");
                return;
            }
            bool connected;
            try
            {
                // args[0] must name a FeedConnectionSources member, or Enum.Parse throws.
                connected = await offline.EnsureFeedsConnectedAsync(Enum.Parse<FeedConnectionSources>(args[0]), true);
            }
            catch (FeedHostException e)
            {
                // As the wizard does: stop hosting, which restores the target's feeds.
                Console.WriteLine($"feed host error: {e.ReturnCode}");
                await offline.StopHostingFeedsAsync();
                return;
            }
            Console.WriteLine($"all feeds reachable: {connected}; hosting: {offline.IsHostingFeeds} on port {offline.Port}");
            PrintInaccessible(offline);
            await PrintTargetFeedsAsync();
        }

        [Command("offline-stop", "- stops hosting and restores the target's feeds")]
        private static async Task OfflineStop(Session session, string[] args)
        {
            // Cleanup stops hosting, which restores the target's feeds.
            await _model.CleanupAsync();
            Console.WriteLine($"hosting: {_model.OfflineFeedModel.IsHostingFeeds}");
            await PrintTargetFeedsAsync();
        }

        /// <summary>Stops what the feed commands started when the example ends, as closing the wizard does.</summary>
        internal static async Task StopAsync()
        {
            // Cleanup runs only when the model reports that it needs it, and is skipped when
            // offline-open never ran.
            if (_model?.NeedsCleanup == true)
            {
                await _model.CleanupAsync();
            }
            if (_feedHost?.IsWebServerRunning == true)
            {
                _feedHost.StopServer();
            }
        }

        private static async Task PrintTargetFeedsAsync()
        {
            // The feeds are read from the target through the model's session, so they show any
            // redirection made by offline-connect.
            foreach (var feed in await _model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync())
            {
                Console.WriteLine($"  target feed {feed.Name} {feed.Uri}{(feed.IsEnabled ? string.Empty : " (disabled)")}");
            }
        }

        private static void PrintInaccessible(OfflineFeedModel offline)
        {
            // No list of unreachable feeds is treated as an empty one.
            foreach (var uri in offline.InaccessibleFeedUris ?? Enumerable.Empty<string>())
            {
                Console.WriteLine($"  unreachable {uri}");
            }
        }

        /// <summary>
        /// The host wraps SystemUtilities over the session's registry and is created once for the
        /// whole process.
        /// </summary>
        private static FeedHost FeedHost(Session session) => _feedHost ??= new FeedHost(new SystemUtilities(session.Get<IRegistry>()));

        /// <summary>
        /// ThisComputer's address must be an IP address literal, since IPAddress.Parse throws
        /// otherwise.
        /// </summary>
        private static IPEndPoint Endpoint(Session session, int port) => new IPEndPoint(IPAddress.Parse((string)session.Network.ThisComputer["address"]), port);
    }
}
