// Stand-in for the host's Minion: a system registered with this computer's systems-management service.
using System;
using System.Collections.Generic;
using NationalInstruments.SystemApi;

namespace NationalInstruments.SystemsManagement
{
    public class Minion
    {
        public string Id { get; set; }

        public ConnectionInformation ConnectionInformation { get; set; }

        /// <summary>Gets or sets the grains (facts the minion reports about itself).</summary>
        public IDictionary<string, object> Grains { get; set; }

        public IEnumerable<PropertyBagWithResourceUri> BagsWithResourceUris { get; set; }

        public DateTime LastUpdatedTimeStamp { get; set; }

        /// <summary>Gets or sets the installed packages: name to package attributes.</summary>
        public IDictionary<string, IDictionary<string, object>> Packages { get; set; }
    }

    /// <summary>The connection of a minion to the service.</summary>
    public class ConnectionInformation
    {
        public ConnectionState State { get; set; }
    }
}
