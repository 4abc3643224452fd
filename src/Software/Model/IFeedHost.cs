using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Abstracts starting and stopping a server that can provide a set of resources over HTTP.
    /// </summary>
    internal interface IFeedHost : IDisposable
    {
        /// <summary>
        /// Gets the minimum recommended port to use when starting a web server.
        /// </summary>
        int MinRecommendedPort { get; }

        /// <summary>
        /// Gets the maximum recommended port to use when starting a web server.
        /// </summary>
        int MaxRecommendedPort { get; }
        
        /// <summary>
        /// Gets a value indicating whether the local feed web server is installed.
        /// </summary>
        bool IsWebServerInstalled { get; }
        
        /// <summary>
        /// Gets a value indicating whether the local feed web server is running.
        /// </summary>
        bool IsWebServerRunning { get; }

        /// <summary>
        /// Starts the local feed web server using settings contained in a given configuration file.
        /// </summary>
        /// <param name="serverAddress"> The address and port to start the web server on. </param>
        /// <param name="remoteFeedUris"> 
        /// The feed URIs to allow the feed host to route. All host accessed resources
        /// must be located on one of these configured server addresses.
        /// </param>
        /// <param name="allowAccessToLocalRepositoryFeeds">
        /// Whether access to resources located in the local repository, indicated
        /// via the software tools file uri, should be allowed by the host. Specifies whether we are proxying through
        /// the host for target to host communication.
        /// </param>
        /// <param name="isInteractive"> Whether the feed host was started as part of an interactive user gesture. </param>
        Task StartServerAsync(IPEndPoint serverAddress, IEnumerable<string> remoteFeedUris, bool allowAccessToLocalRepositoryFeeds, bool isInteractive);

        /// <summary>
        /// Stops the local feed web server.
        /// </summary>
        void StopServer();
        
        /// <summary>
        /// Finds the current recommended port that should be used to host the server.
        /// </summary>
        int FindRecommendedPort();

        /// <summary>
        /// Gets information about whether a certain port is already being used or restricted by the firewall.
        /// </summary>
        /// <param name="serverAddress"> The address and port to start the web server on. </param>
        PortRestrictions GetPortStatus(IPEndPoint serverAddress);
        
        /// <summary>
        /// Allows the given port to be used on the current machine.
        /// </summary>
        /// <param name="serverAddress"> The address and port to start the web server on. </param>
        /// <param name="allowNewProcess">
        /// Whether the port allowance can fail if an off-process call is attempted, at the cost
        /// of being unable to show the UAC shield on that process.
        /// </param>
        void AllowPortInFirewallAsAdmin(IPEndPoint serverAddress, bool allowNewProcess);

        /// <summary>
        /// Generates feed URIs that may be accessed via the local feed server.
        /// </summary>
        /// <param name="serverAddress"> The address and port that the web server will be started on. </param>
        /// <param name="localFeedConfiguration"> The configuration for accessing the feeds. </param>
        IEnumerable<string> GenerateLocalRepositoryFeedUris(IPEndPoint serverAddress, FeedConfiguration localFeedConfiguration);

        /// <summary>
        /// Generates feed URIs that may be accessed via the local feed server.
        /// </summary>
        /// <param name="serverAddress"> The address and port that the web server will be started on. </param>
        /// <param name="feedUris"> The feed URIs to provide to the host. </param>
        IEnumerable<string> GenerateProxyFeedUris(IPEndPoint serverAddress, IEnumerable<string> feedUris);

        /// <summary>
        /// Determines whether the given feed URI exists in the local repository.
        /// </summary>
        /// <param name="feedLocation"> The feed URI to check. </param>
        /// <param name="localFeedConfiguration"> The configuration for accessing feeds in the local repository. </param>
        bool DoesFeedUriExistInLocalRepository(string feedLocation, FeedConfiguration localFeedConfiguration);
    }
}
