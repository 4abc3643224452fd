using System.Text.RegularExpressions;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// A programming environment a target's software can be built for, known from the feed that
    /// provides its runtime software. Such feeds are named "[prefix-]environment-[version]" for the
    /// current generation and "[prefix-]environment-nxg-[version]" for the next generation.
    /// </summary>
    internal sealed class ProgrammingEnvironment
    {
        private static readonly Regex _feedNamePattern = new Regex(
            @"^(?:.+-)?environment(?<nextGeneration>-nxg)?-(?<version>\d+(?:\.\d+)*)$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private ProgrammingEnvironment(SoftwareFeed softwareFeed, ProgrammingEnvironmentType programmingEnvironmentType, string version)
        {
            SoftwareFeed = softwareFeed;
            ProgrammingEnvironmentType = programmingEnvironmentType;
            Version = version;
        }

        /// <summary>
        /// Stands for any environment without a feed of its own; compared by reference.
        /// </summary>
        public static ProgrammingEnvironment OtherProgrammingEnvironment { get; } =
            new ProgrammingEnvironment(null, ProgrammingEnvironmentType.Other, string.Empty);

        /// <summary>
        /// The feed of this environment; null for <see cref="OtherProgrammingEnvironment"/>.
        /// </summary>
        public SoftwareFeed SoftwareFeed { get; }

        public ProgrammingEnvironmentType ProgrammingEnvironmentType { get; }

        public string Version { get; }

        /// <summary>
        /// Gets whether a feed (or local repository folder) of this name provides a programming environment.
        /// </summary>
        public static bool IsProgrammingEnvironmentFeed(string feedName)
        {
            return _feedNamePattern.IsMatch(feedName ?? string.Empty);
        }

        public static bool IsProgrammingEnvironmentFeed(SoftwareFeed feed)
        {
            return IsProgrammingEnvironmentFeed(feed.Name);
        }

        /// <summary>
        /// Reads the environment from a feed for which <see cref="IsProgrammingEnvironmentFeed(SoftwareFeed)"/> is true.
        /// </summary>
        public static ProgrammingEnvironment FromFeed(SoftwareFeed feed)
        {
            var match = _feedNamePattern.Match(feed.Name);
            var type = match.Groups["nextGeneration"].Success ? ProgrammingEnvironmentType.NextGeneration : ProgrammingEnvironmentType.CurrentGeneration;
            return new ProgrammingEnvironment(feed, type, match.Groups["version"].Value);
        }
    }
}
