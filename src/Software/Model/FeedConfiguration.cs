namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Describes which local repository feeds fit a target: those of its base system image version
    /// and of its programming environment.
    /// </summary>
    internal sealed class FeedConfiguration
    {
        /// <summary>
        /// A configuration with no base system image version and no programming environment feed.
        /// </summary>
        public FeedConfiguration()
            : this(string.Empty, string.Empty)
        {
        }

        public FeedConfiguration(string baseSystemImageVersion, string programmingEnvironmentFeedName)
        {
            BaseSystemImageVersion = baseSystemImageVersion ?? string.Empty;
            ProgrammingEnvironmentFeedName = programmingEnvironmentFeedName ?? string.Empty;
        }

        /// <summary>
        /// The version of the installed base system image; empty when no image is installed.
        /// </summary>
        public string BaseSystemImageVersion { get; }

        /// <summary>
        /// The name of the enabled programming environment feed; empty when there is none.
        /// </summary>
        public string ProgrammingEnvironmentFeedName { get; }
    }
}
