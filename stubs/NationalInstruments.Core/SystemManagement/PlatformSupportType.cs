// Stand-in for the host's PlatformSupportType: the platforms a piece of software runs on.
using System;

namespace NationalInstruments.SystemManagement
{
    [Flags]
    public enum PlatformSupportType
    {
        None = 0,
        EmbeddedOrSelf = 1,
        LinuxRT = 2,
    }
}
