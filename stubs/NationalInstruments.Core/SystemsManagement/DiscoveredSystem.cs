// Stand-in for the host's DiscoveredSystem: a system the service sees on the network.
using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemsManagement
{
    public class DiscoveredSystem
    {
        public string MinionId { get; set; }

        public string Hostname { get; set; }

        public IEnumerable<string> IPAddresses { get; set; }

        public string Comments { get; set; }

        public int ModelNumber { get; set; }

        public string ModelName { get; set; }

        public string SerialNumber { get; set; }

        public string DeviceClass { get; set; }

        public string OperatingSystemFamily { get; set; }

        public string CpuArchitecture { get; set; }

        public string VendorName { get; set; }

        /// <summary>Gets or sets the masters the system is registered with, comma-separated.</summary>
        public string Master { get; set; }

        public DateTime LastUpdatedTimestamp { get; set; }
    }
}
