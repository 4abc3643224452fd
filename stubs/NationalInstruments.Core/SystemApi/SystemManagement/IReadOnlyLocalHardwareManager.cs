// Stand-in for the host's IReadOnlyLocalHardwareManager: the hardware this computer sees.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IReadOnlyLocalHardwareManager
    {
        IEnumerable<SystemApiResource> Resources { get; }

        event EventHandler<HardwareManagerUpdateEventArgs> ResourcesUpdated;

        Task RefreshAllAsync(bool forceRefresh);
    }
}
