// Stand-in state shared by the host stand-ins: the network, its targets and this computer, read from
// the JSON file a run names. The stand-ins for the systems-management service and for System
// Configuration read and change this state, so every answer they give comes from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.StandIn
{
    /// <summary>The state of the stand-in network and its targets.</summary>
    public sealed class StandInNetwork
    {
        public StandInNetwork(JObject root)
        {
            Root = root ?? new JObject();
        }

        /// <summary>Gets or sets the network every stand-in uses.</summary>
        public static StandInNetwork Current { get; set; } = new StandInNetwork(new JObject());

        /// <summary>Gets the whole document.</summary>
        public JObject Root { get; }

        /// <summary>Gets the lock that guards changes to the document.</summary>
        public object Lock { get; } = new object();

        /// <summary>Gets the targets on the network.</summary>
        public IEnumerable<JObject> Systems => (Root["systems"] as JArray ?? new JArray()).OfType<JObject>();

        /// <summary>Gets this computer's part of the document.</summary>
        public JObject ThisComputer => Root["thisComputer"] as JObject ?? (JObject)(Root["thisComputer"] = new JObject());

        /// <summary>Reads the network from a JSON file and makes it the current one.</summary>
        public static StandInNetwork Load(string path)
        {
            return Current = new StandInNetwork(JObject.Parse(File.ReadAllText(path)));
        }

        /// <summary>Finds a target by its id, host name or one of its addresses.</summary>
        public JObject FindSystem(string idOrAddress)
        {
            if (string.IsNullOrEmpty(idOrAddress))
            {
                return null;
            }
            return Systems.FirstOrDefault(s =>
                string.Equals((string)s["id"], idOrAddress, StringComparison.OrdinalIgnoreCase)
                || string.Equals((string)s["hostName"], idOrAddress, StringComparison.OrdinalIgnoreCase)
                || (s["ipAddresses"] as JArray ?? new JArray()).Any(a => (string)a == idOrAddress));
        }
    }
}
