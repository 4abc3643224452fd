// Stand-in for the host's MinionUpdatedEventArgs.
using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemsManagement
{
    public class MinionUpdatedEventArgs : EventArgs
    {
        public MinionUpdatedEventArgs(string minionId, IEnumerable<UpdatableMinionProperty> propertiesUpdated)
        {
            MinionId = minionId;
            PropertiesUpdated = propertiesUpdated;
        }

        public string MinionId { get; }

        public IEnumerable<UpdatableMinionProperty> PropertiesUpdated { get; }
    }
}
