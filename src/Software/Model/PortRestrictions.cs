using System;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Indicates whether a port is blocked or already in use.
    /// </summary>
    [Flags]
    internal enum PortRestrictions
    {
        /// <summary>
        /// Both bits can be set at once, and BlockedAndInUse names that combined value.
        /// </summary>
        None = 0,
        InUse = 1 << 0,
        Blocked = 1 << 1,
        BlockedAndInUse = InUse | Blocked,
    }
}
