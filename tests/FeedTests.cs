/*
 * Runs a feed host against a real web server on the loopback address, with a small HttpListener
 * serving as the vendor's feed server, and checks that a target's feed list is redirected through
 * this computer and then put back. The constructor creates a temporary folder holding a repository
 * tree of Packages files, points TMPDIR and the local feeds root variable at it, and builds one
 * SystemUtilities over a file-backed registry that the FeedHost shares. Target tests go through
 * OpenOfflineTargetAsync, then InitializeOfflineFeedModelAsync, then EnsureFeedsConnectedAsync,
 * and compare the target's feeds with a snapshot taken first. The xUnit collection keeps these
 * tests from running in parallel with other classes in the same collection, because the
 * environment variables and StandInNetwork.Current are process-wide.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Win32;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.StandIn;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NationalInstruments.Remote.SystemManagement.Tests
{
    /// <summary>
    /// Jobs 10 and 11: the feed host serving feeds through the real web server on 127.0.0.1, and a
    /// target whose feeds are redirected through it. Each test works in its own temporary folder
    /// (the web server's configuration folder, the local repository and the registry file).
    /// </summary>
    [Collection("StandIn")]
    public sealed class FeedTests : IDisposable
    {
        /// <summary>The vendor's download site, mirrored on a local feed server.</summary>
        private const string MirrorPath = "download.brivevan.com/feeds";
        /// <summary>
        /// One static client is shared by every test, because each request only reads a Packages
        /// file from the loopback server.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh folder, and
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("feed-tests").FullName;
        /// <summary>
        /// Saved before the constructor overwrites it, so Dispose can restore it. A null saved
        /// value makes SetEnvironmentVariable remove the variable again.
        /// </summary>
        private readonly string _savedTemp = Environment.GetEnvironmentVariable("TMPDIR");
        private readonly string _savedFeedsRoot = Environment.GetEnvironmentVariable(SystemUtilities.LocalFeedsRootVariable);
        private readonly SystemUtilities _systemUtilities;
        private readonly FeedHost _feedHost;
        /// <summary>
        /// Set only by StartVendorServer. It stays null in tests that never start a vendor server,
        /// which is why Dispose uses the null-conditional call.
        /// </summary>
        private HttpListener _vendorServer;

        public FeedTests()
        {
            // The web server's workers (run as www-data when started by root) must reach the feeds.
            File.SetUnixFileMode(_folder, (UnixFileMode)0x1ED);
            // Redirecting TMPDIR puts temporary files made during the test inside _folder, where
            // the recursive delete in Dispose removes them.
            Environment.SetEnvironmentVariable("TMPDIR", _folder);
            // The local repository root is read from this variable.
            // StartFailsInsteadOfWaitingWhenTheWebServerDies overrides it again inside the test.
            Environment.SetEnvironmentVariable(SystemUtilities.LocalFeedsRootVariable, Path.Combine(_folder, "repository"));
            // OpenAsync opens a second FileRegistry on the same file, so a port saved here is also
            // seen by the software management model.
            _systemUtilities = new SystemUtilities(new FileRegistry(Path.Combine(_folder, "registry.json")));
            _feedHost = new FeedHost(_systemUtilities);
            // The "24.5.0" folders match the target's base image version. "23.0/old" belongs to
            // another version and is expected in no result. Only "rt-environment-2024" is named by
            // the configuration in
            // LocalRepositoryFeedsAreTheImagesAndTheFeedsOfTheBaseImageVersion.
            foreach (var feed in new[] { "dist/image", "24.5.0/drivers", "24.5.0/rt-environment-2024", "24.5.0/rt-environment-2023", "23.0/old" })
            {
                // Each Packages file names the feed's last path segment. For example, "dist/image"
                // gets "Package: image\n", which the first test reads back through the web server.
                WriteFile(Path.Combine(_folder, "repository", feed, "Packages"), $"Package: {Path.GetFileName(feed)}\n");
            }
        }

        public void Dispose()
        {
            // Closing the vendor listener makes its serving loop's IsListening check fail.
            _vendorServer?.Close();
            // Stopping only when the server is running avoids a second StopServer in tests that
            // already stopped it or never started it.
            if (_feedHost.IsWebServerRunning)
            {
                _feedHost.StopServer();
            }
            _feedHost.Dispose();
            // Both variables are restored before the folder is deleted, so later tests in the
            // collection see the values they had before this one.
            Environment.SetEnvironmentVariable("TMPDIR", _savedTemp);
            Environment.SetEnvironmentVariable(SystemUtilities.LocalFeedsRootVariable, _savedFeedsRoot);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task FeedHostServesTheLocalRepositoryAndRelaysFeedsThroughTheWebServer()
        {
            // Fails with a readable message up front when the web server is not installed, instead
            // of failing later inside StartServerAsync.
            Assert.True(_feedHost.IsWebServerInstalled, "the web server (apache2) is not installed");
            var vendorPort = StartVendorServer();
            var endpoint = new IPEndPoint(IPAddress.Loopback, _feedHost.FindRecommendedPort());
            // The proxy URI keeps the vendor's host, port and path after the endpoint's address,
            // as the URI asserted in TargetFeedsAreRelayedThroughThisComputerAndRestoredOnStop
            // shows. Appending "/Packages" therefore reaches the vendor through the web server.
            var relayedUris = _feedHost.GenerateProxyFeedUris(endpoint, new[] { $"http://localhost:{vendorPort}/{MirrorPath}/dist" }).ToList();

            await _feedHost.StartServerAsync(endpoint, relayedUris, true, false);

            Assert.True(_feedHost.IsWebServerRunning);
            // The path under the endpoint maps straight onto the repository folder, so this
            // returns the file the constructor wrote for "dist/image".
            Assert.Equal("Package: image\n", await _httpClient.GetStringAsync($"http://{endpoint}/dist/image/Packages"));
            // The "vendor-dist" body can only come from StartVendorServer's listener, which shows
            // the web server relayed the request.
            Assert.Equal("Package: vendor-dist\n", await _httpClient.GetStringAsync(relayedUris.Single() + "/Packages"));
            // Starting saves the port in the current-user hive, which FindRecommendedPort prefers
            // on a later run.
            Assert.Equal(endpoint.Port, _systemUtilities.ReadServerPortFromRegistry(RegistryHive.CurrentUser));

            _feedHost.StopServer();
            Assert.False(_feedHost.IsWebServerRunning);
            // StopServer also removes the pid file, so a stale pid is not left behind for the next
            // start.
            Assert.False(File.Exists(_feedHost.PidFilePath));
        }

        [Fact]
        public async Task TargetFeedsAreRelayedThroughThisComputerAndRestoredOnStop()
        {
            var vendorPort = StartVendorServer();
            // The target's only enabled feed is "dist", which the vendor serves. Its
            // reachableHosts lists only this computer.
            var model = await OpenOfflineTargetAsync(vendorPort, "dist");
            // Snapshot of the target's feeds before any redirect; the final assertion compares
            // against it.
            var originalFeeds = (await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync()).ToList();

            await model.InitializeOfflineFeedModelAsync();
            // The target reaches none of its feeds, while this computer reaches all of them. That
            // combination is what makes HostProxy a possible source.
            Assert.Equal(FeedAccessibility.None, model.OfflineFeedModel.AggregateTargetAccessibility);
            Assert.Equal(FeedAccessibility.All, model.OfflineFeedModel.AggregateHostProxyAccessibility);
            Assert.True(model.OfflineFeedModel.PossibleFeedConnectionSources.HasFlag(FeedConnectionSources.HostProxy));

            // True means every enabled feed became reachable through the proxy.
            Assert.True(await model.OfflineFeedModel.EnsureFeedsConnectedAsync(FeedConnectionSources.HostProxy, true));
            // Exactly one feed is enabled afterwards: the redirected "dist". The disabled
            // environment feed stays disabled.
            var hostedFeed = (await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync()).Single(f => f.IsEnabled);
            Assert.Equal($"http://127.0.0.1:{model.OfflineFeedModel.Port}/localhost:{vendorPort}/{MirrorPath}/dist", hostedFeed.Uri);

            // CleanupAsync both stops the web server and writes the snapshot feeds back to the
            // target.
            await model.CleanupAsync();
            Assert.False(_feedHost.IsWebServerRunning);
            Assert.Equal(originalFeeds, await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync());
        }

        [Fact]
        public async Task TargetFeedsAreReplacedByTheLocalRepositoryFeedsOfItsImage()
        {
            // "extras" is not served by the vendor. That does not matter here, because the
            // repository replaces the vendor feeds instead of relaying them.
            var model = await OpenOfflineTargetAsync(StartVendorServer(), "dist", "extras");
            var originalFeeds = (await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync()).ToList();
            await model.InitializeOfflineFeedModelAsync();
            // HostRepository is possible because the repository holds feeds for the target's image
            // version 24.5.0.
            Assert.True(model.OfflineFeedModel.PossibleFeedConnectionSources.HasFlag(FeedConnectionSources.HostRepository));

            Assert.True(await model.OfflineFeedModel.EnsureFeedsConnectedAsync(FeedConnectionSources.HostRepository, true));

            var port = model.OfflineFeedModel.Port;
            // Neither rt-environment folder appears, although the target lists a disabled
            // rt-environment-2023 feed. Ordinal sorting puts "24.5.0" before "dist", because '2'
            // sorts before 'd'.
            Assert.Equal(
                new[] { $"http://127.0.0.1:{port}/24.5.0/drivers", $"http://127.0.0.1:{port}/dist/image" },
                (await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync()).Where(f => f.IsEnabled).Select(f => f.Uri).OrderBy(u => u, StringComparer.Ordinal));
            // Cleanup restores the original vendor feeds, including the disabled one.
            await model.CleanupAsync();
            Assert.Equal(originalFeeds, await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync());
        }

        [Fact]
        public async Task RedirectIsRolledBackWhenNotAllFeedsBecomeReachable()
        {
            var vendorPort = StartVendorServer();
            var model = await OpenOfflineTargetAsync(vendorPort, "dist", "extras");
            var originalFeeds = (await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync()).ToList();
            await model.InitializeOfflineFeedModelAsync();

            // The vendor answers 404 for "extras", so only one of the two feeds becomes reachable
            // and the call returns false.
            Assert.False(await model.OfflineFeedModel.EnsureFeedsConnectedAsync(FeedConnectionSources.HostProxy, true));

            // A false result leaves nothing hosted and the web server stopped.
            Assert.False(model.OfflineFeedModel.IsHostingFeeds);
            Assert.False(_feedHost.IsWebServerRunning);
            // The unreachable feed is reported by its original vendor URI, not by its proxy URI.
            Assert.Equal(new[] { $"http://localhost:{vendorPort}/{MirrorPath}/extras" }, model.OfflineFeedModel.InaccessibleFeedUris);
            // The target's feeds are back to the snapshot even though no cleanup was called.
            Assert.Equal(originalFeeds, await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync());
        }

        [Theory]
        [InlineData("HostProxy")]
        [InlineData("HostRepository")]
        public async Task FeedsLeftRedirectedToAStoppedFeedHostAreRestored(string source)
        {
            var model = await OpenOfflineTargetAsync(StartVendorServer(), "dist");
            var originalFeeds = (await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync()).ToList();
            await model.InitializeOfflineFeedModelAsync();
            // Connects through the source named by the theory data, parsed into the flags enum.
            Assert.True(await model.OfflineFeedModel.EnsureFeedsConnectedAsync(Enum.Parse<FeedConnectionSources>(source), true));
            // Stopping the host directly, without CleanupAsync, leaves the target's feeds pointing
            // at a server that no longer answers.
            _feedHost.StopServer();

            // A fresh model over the same registry file stands in for reopening the tool later.
            // Initializing its offline feed model must notice the dead redirect and restore the
            // snapshot.
            var reopened = await OpenAsync();
            await reopened.InitializeOfflineFeedModelAsync();

            Assert.Equal(originalFeeds, await reopened.Session.SoftwareFeedManager.GetSoftwareFeedsAsync());
        }

        [Fact]
        public async Task StartingOnAPortInUseFailsBeforeTheTargetFeedsChange()
        {
            var model = await OpenOfflineTargetAsync(StartVendorServer(), "dist");
            var originalFeeds = (await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync()).ToList();
            await model.InitializeOfflineFeedModelAsync();
            // Port 0 lets the operating system pick a free port. The listener keeps that port
            // occupied for the rest of the try block.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // TrySetPort takes the port as text. True means the text was accepted as the
                // model's port.
                Assert.True(model.OfflineFeedModel.TrySetPort(((IPEndPoint)listener.LocalEndpoint).Port.ToString()));
                // The model must fail with PortInUse before it touches the target's feeds. The
                // last assertion of the test checks that.
                var exception = await Assert.ThrowsAsync<FeedHostException>(() => model.OfflineFeedModel.EnsureFeedsConnectedAsync(FeedConnectionSources.HostProxy, true));
                Assert.Equal(FeedHostReturnCode.PortInUse, exception.ReturnCode);
                // Starting the feed host directly on the same busy endpoint gives the same return
                // code.
                exception = await Assert.ThrowsAsync<FeedHostException>(() => _feedHost.StartServerAsync((IPEndPoint)listener.LocalEndpoint, new string[0], true, false));
                Assert.Equal(FeedHostReturnCode.PortInUse, exception.ReturnCode);
            }
            finally
            {
                // Releasing the port in finally keeps a failed assertion from leaving it occupied
                // for later tests.
                listener.Stop();
            }
            Assert.Equal(originalFeeds, await model.Session.SoftwareFeedManager.GetSoftwareFeedsAsync());
        }

        [Fact]
        public async Task StartFailsInsteadOfWaitingWhenTheWebServerDies()
        {
            // The feeds folder is written into the configuration unescaped, so a quote breaks it.
            var brokenRoot = Path.Combine(_folder, "broken\"root");
            // The folder exists, so the failure comes from the web server rejecting its
            // configuration, not from a missing feeds root.
            Directory.CreateDirectory(brokenRoot);
            // This overrides the constructor's value. Dispose restores the saved one, and
            // brokenRoot sits inside _folder, so the recursive delete removes it.
            Environment.SetEnvironmentVariable(SystemUtilities.LocalFeedsRootVariable, brokenRoot);
            var endpoint = new IPEndPoint(IPAddress.Loopback, _feedHost.FindRecommendedPort());

            // The start must throw rather than keep waiting for a server whose process has already
            // exited.
            var exception = await Assert.ThrowsAsync<FeedHostException>(() => _feedHost.StartServerAsync(endpoint, new string[0], true, false));

            Assert.Equal(FeedHostReturnCode.UnableToStartWebServer, exception.ReturnCode);
            // After the failed start the host reports no running server, so Dispose skips
            // StopServer.
            Assert.False(_feedHost.IsWebServerRunning);
        }

        [Theory]
        [InlineData(12000, 13000, 12000)]
        [InlineData(null, 13000, 13000)]
        public void RecommendedPortIsTheSavedOne(int? currentUserPort, int machinePort, int expected)
        {
            // In the first case the current-user port 12000 wins over the machine port 13000. In
            // the second case no current-user port is saved, so the machine port 13000 is used.
            if (currentUserPort != null)
            {
                _systemUtilities.WriteServerPortToRegistry(RegistryHive.CurrentUser, currentUserPort.Value);
            }
            _systemUtilities.WriteServerPortToRegistry(RegistryHive.LocalMachine, machinePort);

            Assert.Equal(expected, _feedHost.FindRecommendedPort());
        }

        [Fact]
        public void RecommendedPortIsOtherwiseTheFirstFreeEvenPortInRange()
        {
            // Ports are searched in steps of two from the (even) minimum.
            var usedPort = Enumerable.Range(10000, 1000).Select(p => p * 2).First(p => !_systemUtilities.IsPortInUse(p));
            // Occupying that port makes it the first candidate FindRecommendedPort must skip.
            var listener = new TcpListener(IPAddress.Loopback, usedPort);
            listener.Start();
            try
            {
                // With the minimum on the busy port, the first free even port above it is
                // expected. For example, if 20000 is busy, 20002 is returned when it is free.
                _feedHost.MinRecommendedPort = usedPort;
                _feedHost.MaxRecommendedPort = usedPort + 100;
                var port = _feedHost.FindRecommendedPort();
                Assert.True(port > usedPort && port % 2 == 0 && !_systemUtilities.IsPortInUse(port));

                // With a range that holds only the busy port, no candidate is left, so the search
                // throws.
                _feedHost.MaxRecommendedPort = usedPort;
                Assert.Throws<UnusedPortNotFoundException>(() => _feedHost.FindRecommendedPort());
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// The local repository serves the images, and with a base image version that version's
        /// feeds, of the programming environment feeds only the configured one; it serves only the
        /// vendor's feeds.
        /// </summary>
        [Fact]
        public void LocalRepositoryFeedsAreTheImagesAndTheFeedsOfTheBaseImageVersion()
        {
            // Port 9100 is never bound. It is used only to build URIs.
            var endpoint = new IPEndPoint(IPAddress.Loopback, 9100);

            // With a default configuration only the image feed is found. Paths are relative to the
            // repository root and start with a slash.
            Assert.Equal(new[] { "/dist/image" }, new LocalRepositoryPathLocator(_systemUtilities).FindFeedPaths(new FeedConfiguration()));
            Assert.Equal(
                new[] { "http://127.0.0.1:9100/24.5.0/drivers", "http://127.0.0.1:9100/24.5.0/rt-environment-2024", "http://127.0.0.1:9100/dist/image" },
                _feedHost.GenerateLocalRepositoryFeedUris(endpoint, new FeedConfiguration("24.5.0", "rt-environment-2024")).OrderBy(u => u, StringComparer.Ordinal));
            // A URI that is not under this computer's repository is never treated as a repository
            // feed.
            Assert.False(_feedHost.DoesFeedUriExistInLocalRepository("http://localhost:8123/feeds/dist", new FeedConfiguration()));
        }

        /// <summary>
        /// Opens software management of a target with base system image 24.5.0 that reaches only
        /// this computer and whose enabled feeds are on the vendor's feed server, plus a disabled
        /// programming environment feed.
        /// </summary>
        private async Task<SoftwareManagementModel> OpenOfflineTargetAsync(int vendorPort, params string[] feeds)
        {
            // Each name becomes an enabled feed whose last path segment is that name on the vendor
            // server. For example, "dist" becomes ".../feeds/dist".
            var feedList = new JArray(feeds.Select(f => new JObject { ["name"] = f, ["uri"] = $"http://localhost:{vendorPort}/{MirrorPath}/{f}", ["enabled"] = true }));
            // The vendor answers 404 for this path. The feed is disabled, so reachability checks
            // are not expected to count it.
            feedList.Add(new JObject { ["name"] = "rt-environment-2023", ["uri"] = $"http://localhost:{vendorPort}/{MirrorPath}/environment-2023", ["enabled"] = false });
            StandInNetwork.Current = new StandInNetwork(new JObject
            {
                ["thisComputer"] = new JObject { ["hostName"] = "dev-pc", ["address"] = "127.0.0.1" },
                ["systems"] = new JArray(new JObject
                {
                    ["id"] = "offline", ["hostName"] = "offline", ["ipAddresses"] = new JArray("127.0.0.2"), ["userName"] = "admin", ["password"] = "pw",
                    ["online"] = true, ["reachableHosts"] = new JArray("127.0.0.1"), ["feeds"] = feedList,
                    ["systemImage"] = new JObject { ["id"] = "image", ["version"] = "24.5.0" },
                }),
            });
            return await OpenAsync();
        }

        /// <summary>
        /// Opens software management of the target as it now is.
        /// </summary>
        private async Task<SoftwareManagementModel> OpenAsync()
        {
            // The host name and credentials must match the "offline" system in the JSON above for
            // the session to open.
            var access = new SimpleRemoteSystemAccessInformation("offline", "admin", "pw", RemoteSystemAccessIdentifier.NoSystem);
            var session = await new SystemConfigurationSessionFactory().CreateSystemSessionAsync(access);
            // A new FileRegistry on the test's registry file, so the model sees the ports the feed
            // host saved.
            var model = SoftwareManagementModel.ForSystem(access, session, new FileRegistry(Path.Combine(_folder, "registry.json")), null, null);
            // The model is initialized before it is returned. Callers still have to call
            // InitializeOfflineFeedModelAsync themselves.
            await model.InitializeAsync();
            return model;
        }

        /// <summary>
        /// Serves the vendor's feed "dist" (not "extras") on localhost, and returns its port.
        /// </summary>
        private int StartVendorServer()
        {
            // Binding a TcpListener to port 0 and stopping it again picks a port number for the
            // HttpListener, which cannot bind to port 0 itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _vendorServer = new HttpListener();
            // The prefix uses "localhost" to match the host name in the target's feed URIs.
            _vendorServer.Prefixes.Add($"http://localhost:{port}/");
            _vendorServer.Start();
            // The serving loop runs in the background until Dispose closes the listener. The test
            // never awaits it.
            _ = Task.Run(async () =>
            {
                while (_vendorServer.IsListening)
                {
                    var context = await _vendorServer.GetContextAsync();
                    // Only the exact Packages path of "dist" is found. Every other path, for
                    // example ".../extras/Packages", gets 404.
                    var found = context.Request.Url.AbsolutePath == $"/{MirrorPath}/dist/Packages";
                    context.Response.StatusCode = found ? 200 : 404;
                    // A request other than GET, such as HEAD, gets the status code only, with no
                    // body.
                    if (found && context.Request.HttpMethod == "GET")
                    {
                        await context.Response.OutputStream.WriteAsync(System.Text.Encoding.ASCII.GetBytes("Package: vendor-dist\n"));
                    }
                    // Closing the response sends it and frees the context for the next request.
                    context.Response.Close();
                }
            });
            return port;
        }

        private static void WriteFile(string path, string text)
        {
            // Creates the whole folder chain, for example "repository/24.5.0/drivers", before the
            // file is written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }
    }
}
