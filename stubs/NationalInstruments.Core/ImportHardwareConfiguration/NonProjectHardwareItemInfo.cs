// Stand-in for the host's NonProjectHardwareItemInfo: names of items that are not hardware.
using System;

namespace NationalInstruments.ImportHardwareConfiguration
{
    public static class NonProjectHardwareItemInfo
    {
        public static string GetDisplayName(Guid typeId) => typeId.ToString();
    }
}
