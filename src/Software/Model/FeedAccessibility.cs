namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Indicates how many feeds were accessible for a translation layer.
    /// </summary>
    internal enum FeedAccessibility
    {
        /// <summary>
        /// Ordered from no feeds reachable up to every feed reachable.
        /// </summary>
        None,
        Some,
        All
    }
}
