using System;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>Specifies where a target originated from</summary>
    [Flags]
    internal enum RemoteTargetSources
    {
        /// <summary>
        /// Each source is a separate bit, so a target found by discovery and also cached carries
        /// both flags.
        /// </summary>
        None = 0,
        Discovery = 1 << 0,
        Session = 1 << 1,
        Cached = 1 << 2,
    }
}
