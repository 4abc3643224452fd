// Stand-in for the host's HardwareManagerUpdateEventArgs: what changed in the local hardware manager.
using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public class HardwareManagerUpdateEventArgs : EventArgs
    {
        public HardwareManagerUpdateEventArgs(IEnumerable<SystemApiResource> addedResources, IEnumerable<SystemApiResource> removedResources, IEnumerable<SystemApiResource> changedResources)
        {
            AddedResources = addedResources;
            RemovedResources = removedResources;
            ChangedResources = changedResources;
        }

        public IEnumerable<SystemApiResource> AddedResources { get; }

        public IEnumerable<SystemApiResource> RemovedResources { get; }

        public IEnumerable<SystemApiResource> ChangedResources { get; }
    }
}
