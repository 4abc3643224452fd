using NationalInstruments.Core.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
  /// <summary>
  /// Locates filesystem paths for repositories on the local system.
  /// </summary>
  /// <remarks>
  /// Local paths may change over time in ways that do not get triggered by the FeedHost
  /// notifications. E.g., removable drives may be disconnected, etc. The feed host should only 
  /// be passed paths that can be accessed at the time the caller makes the determination
  /// about which feeds are available.
  /// Notes: A feed is a set of software that can be installed, typically a folder containing 
  /// a "Packages" file.
  /// The feed host is used by MAX Remote to make local feeds on one target computer  
  /// accessible on the network for other target computers to download.
  /// </remarks>
  internal sealed class LocalRepositoryPathLocator
  {
    internal const string BaseSystemImagesFolder = "dist";
    internal const string PackagesFileName = "Packages";

    private readonly ISystemUtilities _systemUtilities;
    /// <summary>
    /// Cached once per instance from the first root path seen; later drive changes or a different
    /// root are not picked up.
    /// </summary>
    private IReadOnlyCollection<string> _systemImageFeedPaths;
    private readonly object _lock = new Object();
    private readonly IDictionary<string, IReadOnlyCollection<string>> _softwareFeedsByVersion
       = new Dictionary<string, IReadOnlyCollection<string>>();

    /// <param name="systemUtilities">A System Utilities object. Required to access environment variables on the local processor.</param>
    public LocalRepositoryPathLocator(ISystemUtilities systemUtilities)
    {
      _systemUtilities = systemUtilities;
    }

    /// <summary>
    /// Returns the paths to all the feed folders on this system.
    /// </summary>
    /// <remarks>
    /// Feeds are found under the local feeds root path. The feeds for the configured base system image version
    /// are included. Additionally, system images (under the "dist" folder of the local feeds root path) are
    /// searched and included for completeness.
    /// </remarks>
    public IEnumerable<string> FindFeedPaths(FeedConfiguration feedConfiguration)
    {
      string localFeedsRootPath = _systemUtilities.LocalFeedsRootPath;
      if (!string.IsNullOrEmpty(localFeedsRootPath))
      {
        // The lock guards the caches only; the returned sequences are already materialized
        // collections.
        lock (_lock)
        {
          IEnumerable<string> systemImageFeedPath = FindSystemImagesFeedPaths(localFeedsRootPath);
          IEnumerable<string> softwareFeedPaths = FindSoftwareFeedPathsForVersion(localFeedsRootPath, feedConfiguration);
          return systemImageFeedPath.Concat(softwareFeedPaths);
        }
      }
      return Enumerable.Empty<string>();
    }

    private IEnumerable<string> FindSystemImagesFeedPaths(string localFeedsRootPath)
    {
      if (_systemImageFeedPaths == null)
      {
        string searchPath = LongPath.Combine(localFeedsRootPath, BaseSystemImagesFolder);
        if (_systemUtilities.DoesDirectoryExist(searchPath))
        {
          // Enumeration errors are swallowed and cached as empty, so a transient failure stays
          // empty for this instance.
          _systemImageFeedPaths = EnumerateRelativeFeedPaths(localFeedsRootPath, searchPath);
        }
        else
        {
          _systemImageFeedPaths = Array.Empty<string>();
        }
      }

      return _systemImageFeedPaths;
    }

    private IReadOnlyCollection<string> EnumerateRelativeFeedPaths(string localFeedsRootPath, string searchPath)
    {
      try
      {
        return _systemUtilities.EnumerateFilesRecursive(searchPath, PackagesFileName)
          .Select(p => GetRelativeDirectory(localFeedsRootPath, p)).ToList() ;
      }
      catch (System.IO.IOException)
      {
      }
      catch (UnauthorizedAccessException)
      {
      }
      catch (System.Security.SecurityException)
      {
      }

      return Array.Empty<string>();
    }

    private static string GetRelativeDirectory(string localFeedsRootPath, string packageFilePath)
    {
      if (!packageFilePath.StartsWith(localFeedsRootPath))
      {
        throw new ArgumentException("Package file path must start with the local feeds root path.", nameof(packageFilePath));
      }

      // Strips the root prefix by length, so the result keeps the leading separator, e.g.
      // "\dist\img".
      return LongPath.GetDirectoryName(packageFilePath).Substring(localFeedsRootPath.Length);
    }

    private IEnumerable<string> FindSoftwareFeedPathsForVersion(string localFeedsRootPath, FeedConfiguration feedConfiguration)
    {
      string baseImageVersion = feedConfiguration.BaseSystemImageVersion;
      if (string.IsNullOrEmpty(baseImageVersion))
      {
        return Enumerable.Empty<string>();
      }

      // Cached per version, including empty results for missing folders.
      if (!_softwareFeedsByVersion.TryGetValue(baseImageVersion, out IReadOnlyCollection<string> feedSubdirectories))
      {
        string softwareFeedDirectory = LongPath.Combine(localFeedsRootPath, feedConfiguration.BaseSystemImageVersion);
        feedSubdirectories = EnumerateRelativeFeedPaths(localFeedsRootPath, softwareFeedDirectory);
        _softwareFeedsByVersion.Add(baseImageVersion, feedSubdirectories);
      }

      return feedSubdirectories;
    }
  }
}
