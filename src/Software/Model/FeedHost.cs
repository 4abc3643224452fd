using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
  /// <summary>
  /// Provides all the services needed to run a web proxy server that redirects feeds
  /// directly connecting to URLs pointing at the vendor's feed servers.
  /// </summary>
  internal sealed class FeedHost : Disposable, IFeedHost
  {
    /// <summary>
    /// Configuration file generated from the embedded configuration template
    /// </summary>
    private const string ConfigurationFileName = "generated.conf";
    /// <summary>
    /// The resource keys are the assembly's namespace-qualified names of the embedded templates, so
    /// renaming or moving the template files breaks lookup.
    /// </summary>
    private const string ConfigurationTemplateKey = "NationalInstruments.Remote.SystemManagement.Software.conf.confTemplate.conf";
    private const string DomainTemplateKey = "NationalInstruments.Remote.SystemManagement.Software.conf.domainTemplate.conf";

    /// <summary>
    /// The name of the file that the web server system process will write its PID to
    /// </summary>
    private const string PidFileName = "httpd.pid";

    /// <summary>
    /// A folder under the temporary directory for the web server configuration and pid files.
    /// </summary>
    private const string WebServerConfigurationTempFolder = @"MAX Web Server";

    /// <summary>
    /// A port that is hard to guess but won't cause slowdowns establishing connections
    /// For a full list of services frequently using certain ports, see http://en.wikipedia.org/wiki/List_of_TCP_and_UDP_port_numbers
    /// A complete map of numbers, as compiled by the International Assigned Numbers Authority (IANA), can be found at
    /// http://www.iana.org/assignments/port-numbers.
    /// 
    /// 9100 was chosen in part because according to IANA it is registered to a printer.  This means that
    /// you likely aren't going to want to use it.  Microsoft has discoverable printers in the sms print range.
    /// 3000 is used as the default socket max port in NodeJS.
    /// 5000 is used for Web Deploy by default.
    /// </summary>
    private const int DefaultRecommendedPort = 9100;

    /// <summary>
    /// The max we will go in our port definition range.  This is required to keep the protected port ranges open.
    /// </summary>
    private const int MaxEvenRegisteredPort = 49150;

    /// <summary>
    /// The delay between checks of whether the server has successfully started with the proper config
    /// </summary>
    private const int WaitForServerStartupDelay = 500;
    private readonly ISystemUtilities _systemUtilities;
    private readonly LocalRepositoryPathLocator _localRepositoryLocator;
    /// <summary>
    /// Matches any http URI whose host ends in one of these domains; https and other hosts never
    /// match, so DoesFeedUriExistInLocalRepository returns false for them.
    /// </summary>
    private static readonly Regex _niFeedUriPattern = new Regex(@"http://.*\.(?:ni|brivevan).com/");

    public int MinRecommendedPort { get; set; } = DefaultRecommendedPort;

    // If a broken proxy is implemented, ports beyond MaxEvenRegisteredPort may be desired,
    // because MaxEvenRegisteredPort is no longer reliable and may be registered by another app.
    public int MaxRecommendedPort { get; set; } = MaxEvenRegisteredPort;

    public FeedHost(ISystemUtilities systemUtilities)
    {
      _systemUtilities = systemUtilities;
      _localRepositoryLocator = new LocalRepositoryPathLocator(_systemUtilities);
    }

    public string PidFilePath
    {
      get { return LongPath.Combine(CreateWebServerConfigurationPath(), PidFileName); }
    }

    public string ConfigurationFilePath
    {
      get { return LongPath.Combine(CreateWebServerConfigurationPath(), ConfigurationFileName); }
    }

    public bool IsWebServerInstalled
    {
      get { return !String.IsNullOrEmpty(_systemUtilities.WebServerExecutablePath); }
    }

    public bool IsWebServerRunning
    {
      // A stale pid file is not enough on its own; the process with that id must also still be
      // running.
      get { return TryGetPidFromFile(out int pid) && _systemUtilities.IsProcessRunning(pid); }
    }

    /// <summary>
    /// Returns false when the file is missing, unreadable or not an integer; pid is then 0.
    /// </summary>
    private bool TryGetPidFromFile(out int pid)
    {
      pid = 0;
      try
      {
        return LongPathFile.Exists(PidFilePath) &&
          int.TryParse(LongPathFile.ReadAllText(PidFilePath), out pid);
      }
      catch (IOException)
      {
        return false;
      }
    }

    /// <summary>
    /// Order matters: installed and not-running checks first, then port checks and firewall, then
    /// the configuration file the process reads at start, then launch and wait for the pid file.
    /// </summary>
    public async Task StartServerAsync(IPEndPoint serverAddress, IEnumerable<string> remoteFeedUris, bool allowAccessToLocalRepositoryFeeds, bool isInteractive)
    {
      // don't start the server if its executable does not exist
      if (!IsWebServerInstalled)
        throw new FeedHostException(FeedHostReturnCode.WebServerNotInstalled);

      // don't start the server if it's already running
      if (IsWebServerRunning)
        throw new FeedHostException(FeedHostReturnCode.WebServerAlreadyRunning);

      // Throws before anything is written if the port is busy, so a failed start leaves the old
      // configuration file in place.
      EnsurePortNotRestricted(serverAddress, isInteractive);

      // generate the server configuration file
      GenerateConfigurationFile(serverAddress, remoteFeedUris, allowAccessToLocalRepositoryFeeds);

      int pid;
      try
      {
        pid = _systemUtilities.StartServerProcess(ConfigurationFilePath, false);
      }
      catch (System.ComponentModel.Win32Exception)
      {
        throw new FeedHostException(FeedHostReturnCode.UnableToStartWebServer);
      }

      // wait for the server PID to be written to its PID file to determine when the server is ready, unless it dies first
      while (!TryGetPidFromFile(out int pidFromFile) || pidFromFile != pid)
      {
        if (!_systemUtilities.IsProcessRunning(pid))
          throw new FeedHostException(FeedHostReturnCode.UnableToStartWebServer);
        await Task.Delay(WaitForServerStartupDelay);
      }
    }

    /// <summary>
    /// The port is recorded for the current user only after the firewall step succeeds, so
    /// FindRecommendedPort reuses it next time.
    /// </summary>
    private void EnsurePortNotRestricted(IPEndPoint serverAddress, bool isInteractive)
    {
      if (_systemUtilities.IsPortInUse(serverAddress.Port))
        throw new FeedHostException(FeedHostReturnCode.PortInUse);

      AllowPortInFirewallAsAdmin(serverAddress, isInteractive);
      _systemUtilities.WriteServerPortToRegistry(Microsoft.Win32.RegistryHive.CurrentUser, serverAddress.Port);
    }

    private void GenerateConfigurationFile(IPEndPoint socketAddress, IEnumerable<string> remoteFeedUris, bool allowAccessToLocalFeeds)
    {
      // Placeholders are plain text substitutions; values are not escaped, so a path or domain
      // containing quotes ends up verbatim in the configuration.
      string generatedText = GetEmbeddedResource(ConfigurationTemplateKey)
        .Replace("%IP%", socketAddress.Address.ToString())
        .Replace("%Port%", socketAddress.Port.ToString(CultureInfo.InvariantCulture))
        .Replace("%FeedsDir%", GenerateDefineFeedsDirectoryLine(allowAccessToLocalFeeds))
        .Replace("%Domains%", GenerateDomainsSection(remoteFeedUris))
        .Replace("%PIDFile%", PidFilePath);

      LongPathFile.WriteAllText(ConfigurationFilePath, generatedText);
    }

    private string GenerateDefineFeedsDirectoryLine(bool allowAccessToLocalFeeds)
    {
      // The .conf file uses / to separate directories, even on Windows, so we normalize the path here.
      // This may not work with folders that end in /, but that seems unlikely.
      string normalizedFeedsRoot = _systemUtilities.LocalFeedsRootPath?.Replace(
        LongPath.DirectorySeparatorChar,
        LongPath.AltDirectorySeparatorChar);

      // An empty string removes the FEEDS_DIR define entirely, so local feeds are only served when
      // allowed and a root path is known.
      if (!allowAccessToLocalFeeds || string.IsNullOrEmpty(normalizedFeedsRoot))
      {
        return string.Empty;
      }
      else
      {
        return $"Define FEEDS_DIR \"{normalizedFeedsRoot}\"";
      }
    }

    private string GetEmbeddedResource(string resourceKey)
    {
      using (Stream resourceStream = typeof(FeedHost).Assembly.GetManifestResourceStream(resourceKey))
      {
        // Throws if the key names no embedded resource, since the stream is then null.
        return (new StreamReader(resourceStream)).ReadToEnd();
      }
    }

    private string GenerateDomainsSection(IEnumerable<string> remoteFeedUris)
    {
      string domainTemplate = GetEmbeddedResource(DomainTemplateKey);

      // Get the domains from the distinct list of feeds
      IEnumerable<string> feedDomains = remoteFeedUris.Select(GetDomainFromFeed).Distinct();

      // Generate the lines from the template for each feed domain
      IEnumerable<string> feedDomainLines = feedDomains
        .Select(domain => domainTemplate.Replace("%Domain%", domain));

      // Generate the proxy redirect lines for each feed domain
      IEnumerable<string> proxyRedirectLines
        = GenerateProxyRedirect(feedDomains);

      // The sequences are lazy, so feed parsing and proxy lookups run here during String.Join,
      // where InvalidFeedUriFormat can surface.
      IEnumerable<string> domainsSectionLines = feedDomainLines.Concat(proxyRedirectLines);

      return String.Join(Environment.NewLine, domainsSectionLines);
    }

    /// <summary>
    /// Takes the server prefix off of an absolute feed URI and
    /// returns the first folder below the server
    /// </summary>
    private static string GetDomainFromFeed(string feed)
    {
      Match match = Regex.Match(feed, @"//[^/]+/([^/]+)/");
      if (!match.Success)
      {
        throw new FeedHostException(FeedHostReturnCode.InvalidFeedUriFormat);
      }
      return match.Groups[1].Value;
    }

    private IEnumerable<string> GenerateProxyRedirect(IEnumerable<string> domains)
    {
      foreach (string domain in domains)
      {
        // The domain becomes the host of this URI, and a proxy line is emitted only when the
        // system reports a proxy for it.
        string httpServer = "http://" + domain + "/";
        if (_systemUtilities.TryGetProxyUri(new Uri(httpServer), out Uri proxyUri))
        {
          // When apache is proxied, it does not get the benefit of the system proxy settings.
          // We have to forward the http requests to the proxy manually.
          // The authority section of the uri should contain the domain and the port.
          yield return String.Format("ProxyRemote \"{0}\" \"http://{1}/\"", httpServer, proxyUri.Authority);
        }
      }
    }

    public void StopServer()
    {
      // Kill by pid only if the normal stop reports failure and a pid can still be read.
      if (!_systemUtilities.StopServerProcess() && TryGetPidFromFile(out int pid))
        _systemUtilities.StopProcess(pid);

      // delete the pid file after we're done
      LongPathFile.Delete(PidFilePath);
    }

    /// <summary>
    /// Finds the next available port for the web server.
    /// </summary>
    public int FindRecommendedPort()
    {
      // A saved current-user port wins over the machine-wide one; either is returned without
      // checking whether it is free or in range.
      int? port = _systemUtilities.ReadServerPortFromRegistry(Microsoft.Win32.RegistryHive.CurrentUser)
        ?? _systemUtilities.ReadServerPortFromRegistry(Microsoft.Win32.RegistryHive.LocalMachine);

      if (port != null)
      {
        return port.Value;
      }

      int recommendedPort = FindAvailablePort();

      // FindAvailablePort can run past MaxRecommendedPort when every even port in range is taken,
      // so the range is checked afterwards.
      if (recommendedPort < MinRecommendedPort || recommendedPort > MaxRecommendedPort)
        throw new UnusedPortNotFoundException(FeedHostReturnCode.UnableToFindUnusedPort, MinRecommendedPort, MaxRecommendedPort);

      return recommendedPort;
    }

    /// <summary>
    /// Gets whether the given port is in use or blocked by the firewall.
    /// </summary>
    public PortRestrictions GetPortStatus(IPEndPoint serverAddress)
    {
      // Both restrictions can be set at once since the flags are combined with bitwise or.
      return (_systemUtilities.IsPortInUse(serverAddress.Port) ? PortRestrictions.InUse : PortRestrictions.None)
        | (_systemUtilities.IsPortBlocked(serverAddress) ? PortRestrictions.Blocked : PortRestrictions.None);
    }

    /// <summary>
    /// Check if any firewall rules are preventing us from accessing this port. Try to allow it if it is restricted.
    /// When allowNewProcess = true, and if the process can't be started normally, we will start a new process with
    /// elevated privileges.  This should not be set if the user doesn't understand what is being elevated,
    /// and what they have to do to restore things back to normal.
    /// </summary>
    public void AllowPortInFirewallAsAdmin(IPEndPoint serverAddress, bool allowNewProcess)
    {
      try
      {
        // Nothing is changed and nothing written when the port is already open.
        if (!_systemUtilities.IsPortBlocked(serverAddress))
          return;

        // if we're already an administrator, we should just do the work
        if (_systemUtilities.UserHasAdministratorRights)
        {
          _systemUtilities.AllowPortInFirewall(serverAddress.Port);
          // Only an administrator writes the machine-wide port, which FindRecommendedPort falls
          // back to for other users.
          _systemUtilities.WriteServerPortToRegistry(Microsoft.Win32.RegistryHive.LocalMachine, serverAddress.Port);
        }
        else if (allowNewProcess)
        {
          //start a new process to enable port in firewall
          FeedHostReturnCode result = _systemUtilities.AllowPortInFirewallFromAdminProcess(serverAddress.Port);
          if (result != FeedHostReturnCode.Success)
            throw new FeedHostException(result);
        }
        else
        {
          throw new FeedHostException(FeedHostReturnCode.UnableToAllowPortInFirewall);
        }
      }
      catch (System.ComponentModel.Win32Exception)
      {
        // A new process will be started to allow port in firewall.
        // Currently there's no way in the main process to figure out what error happened in the new process,
        // so just return UnableToAllowPortInFirewall error code.
        throw new FeedHostException(FeedHostReturnCode.UnableToAllowPortInFirewall);
      }
      catch (UnauthorizedAccessException)
      { // can happen if trying to get your local machine restrictions, while not an admin
        throw new FeedHostException(FeedHostReturnCode.RequiresAdministrator);
      }

      // Rechecks after any path that did not throw, so a reported success that left the port
      // blocked still fails.
      if (_systemUtilities.IsPortBlocked(serverAddress))
        throw new FeedHostException(FeedHostReturnCode.UnableToAllowPortInFirewall);
    }

    /// <summary>
    /// Generates a list of feed URIs for feeds on the local machine that will go through the feed host
    /// for the MAX Remote feature.
    /// </summary>
    /// <remarks>
    /// Ideally, we would pass a list of the required feeds to the FeedHost feed generation code
    /// and let it look up the paths. However, because the timing is unknown in terms of when
    /// the local path may disappear (e.g. external drive disconnects before feed host is configured),
    /// it seems better for the caller to do the enumeration and filter all the feeds on
    /// every impacted machine down to just the feeds that exist enough to be added to
    /// the configuration file. Otherwise, the feed host will fail to start.
    /// </remarks>
    public IEnumerable<string> GenerateLocalRepositoryFeedUris(IPEndPoint serverAddress, FeedConfiguration localFeedConfiguration)
    {
      // An absolute base URL, e.g. http://hostname:port
      Uri feedUriBase = new Uri($"http://{serverAddress}");
      // Paths are relative to the local feeds root, e.g. "\dist\x", and are later resolved against
      // the server base URI.
      IEnumerable<string> feedSubdirectories = _localRepositoryLocator.FindFeedPaths(localFeedConfiguration);

      // Only include the feeds that we will actually use. This means we should only include
      // the programming environment feed for the configured software stack, and this will
      // return only the appropriate feeds for the machine we are on currently.
      var includedFeedSubdirectories = feedSubdirectories.Where(feedSubdirectory =>
          ShouldIncludeFeed(feedSubdirectory, localFeedConfiguration));

      // ToList makes the result a snapshot rather than re-enumerating the locator on each pass.
      return includedFeedSubdirectories.Select((d) => new Uri(feedUriBase, d).ToString()).ToList();
    }

    private bool ShouldIncludeFeed(string feedSubdirectory, FeedConfiguration feedConfiguration)
    {
      string directoryName = LongPath.GetFileName(feedSubdirectory);
      // Keeps every non-programming-environment feed plus only the one environment feed whose
      // folder name matches the configuration.
      return directoryName == feedConfiguration.ProgrammingEnvironmentFeedName ||
          !ProgrammingEnvironment.IsProgrammingEnvironmentFeed(directoryName);
    }

    public IEnumerable<string> GenerateProxyFeedUris(IPEndPoint serverAddress, IEnumerable<string> feedUris)
    {
      return feedUris.Select(x => Regex.Replace(x, "http://", $"http://{serverAddress}/"));
    }

    public bool DoesFeedUriExistInLocalRepository(string feedLocation, FeedConfiguration feedConfiguration)
    {
      // Any local feed at all counts; the specific feed location is not looked up.
      return _niFeedUriPattern.IsMatch(feedLocation) && _localRepositoryLocator.FindFeedPaths(feedConfiguration).Any();
    }

    /// <summary>
    /// Ensures that the webserver's configuration path exists and returns its absolute path.
    /// </summary>
    private string CreateWebServerConfigurationPath()
    {
      // Each property read creates the folder if needed, so reading PidFilePath or
      // ConfigurationFilePath has that side effect.
      string configurationDirectory = LongPath.Combine(_systemUtilities.TemporaryDirectory, WebServerConfigurationTempFolder);
      LongPathDirectory.CreateDirectory(configurationDirectory);

      return configurationDirectory;
    }

    private int FindAvailablePort()
    {
      // Only even ports in range are collected, and the search steps by 2 from MinRecommendedPort,
      // so an odd minimum never hits any in-use port.
      HashSet<int> portsInUse = new HashSet<int>(_systemUtilities.PortsInUse.Where(x => x >= MinRecommendedPort && x <= MaxRecommendedPort && IsEven(x)));
      int port = MinRecommendedPort;

      while (portsInUse.Contains(port))
      {
        port += 2;
      }

      return port;
    }

    private static bool IsEven(int number)
    {
      return (number % 2) == 0;
    }

    protected override void DisposeManagedResources()
    {
      // This instance disposes the utilities passed to its constructor, so the caller must not
      // keep using them.
      _systemUtilities.Dispose();

      base.DisposeManagedResources();
    }
  }

  /// <summary>
  /// Represents a type of error that is triggered in the web server during execution.
  /// </summary>
  /// <remarks>
  /// All of these exceptions are user-level, meaning these are not internal logic errors, but things
  /// that users could reasonably trigger in the course of normal operation, like port conflicts,
  /// or blocked ports.
  /// </remarks>
  [Serializable]
  public class FeedHostException : Exception
  {
    public FeedHostException()
    {
    }

    public FeedHostException(string message) : base(message)
    {
    }

    public FeedHostException(string message, Exception innerException) : base(message, innerException)
    {
    }

    internal FeedHostException(FeedHostReturnCode returnCode)
    {
      ReturnCode = returnCode;
    }

    internal FeedHostException(string message, FeedHostReturnCode returnCode) : base(message)
    {
      ReturnCode = returnCode;
    }

    internal FeedHostException(string message, FeedHostReturnCode returnCode, Exception innerException)
      : base(message, innerException)
    {
      ReturnCode = returnCode;
    }


    /// <summary>
    /// The return code that is thrown in this exception.
    /// </summary>
    internal FeedHostReturnCode ReturnCode { get; }

    /// <summary>
    /// For serializing the exception information
    /// </summary>
    protected FeedHostException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    {
      // Reads the value written by GetObjectData under the same name; both sides must keep the
      // name in step.
      ReturnCode = (FeedHostReturnCode)info.GetValue(nameof(ReturnCode), typeof(FeedHostReturnCode));
    }

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      if (info == null)
      {
        throw new ArgumentNullException(nameof(info));
      }

      info.AddValue(nameof(ReturnCode), ReturnCode);

      base.GetObjectData(info, context);
    }
  }
}
