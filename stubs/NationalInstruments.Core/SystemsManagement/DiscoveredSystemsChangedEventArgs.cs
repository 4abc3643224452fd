// Stand-in for the host's DiscoveredSystemsChangedEventArgs.
using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemsManagement
{
    public class DiscoveredSystemsChangedEventArgs : EventArgs
    {
        public DiscoveredSystemsChangedEventArgs(IEnumerable<DiscoveredSystem> addedSystems, IEnumerable<DiscoveredSystem> changedSystems, IEnumerable<string> removedSystems)
        {
            AddedSystems = addedSystems;
            ChangedSystems = changedSystems;
            RemovedSystems = removedSystems;
        }

        public IEnumerable<DiscoveredSystem> AddedSystems { get; }

        public IEnumerable<DiscoveredSystem> ChangedSystems { get; }

        /// <summary>Gets the ids of the systems no longer seen.</summary>
        public IEnumerable<string> RemovedSystems { get; }
    }
}
