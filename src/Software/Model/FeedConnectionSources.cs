using System;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Specifies where feeds should be accessed from.
    /// </summary>
    [Flags]
    internal enum FeedConnectionSources
    {
        /// <summary>
        /// Bits may be combined, letting feeds be tried over several connection routes at once.
        /// </summary>
        None = 0,
        TargetConnection = 1 << 0,
        HostProxy = 1 << 1,
        HostRepository = 1 << 2,
    }
}
