// Stand-in for the host's HardwareManager: the back end of one system's hardware. It writes the
// system's configuration (its state in the stand-in network, without the password) to a hardware
// configuration file and applies such a file back to a system.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.StandIn;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public class HardwareManager
    {
        /// <summary>What marks a file as a hardware configuration file.</summary>
        private const string FormatKey = "hardwareConfiguration";

        /// <summary>Keys a configuration file does not carry or does not change: credentials, identity and reachability.</summary>
        private static readonly string[] NotConfiguration = { "password", "id", "hostName", "ipAddresses", "master", "online" };

        public HardwareManager(string persistentSystemId)
        {
            PersistentSystemId = persistentSystemId;
        }

        public string PersistentSystemId { get; }

        private JObject State => StandInNetwork.Current.FindSystem(PersistentSystemId)
            ?? throw new FileNotFoundException($"The system {PersistentSystemId} is not on the network.");

        /// <summary>Writes the system's hardware configuration to the file.</summary>
        public Task ExportConfigurationAsync(string filePath)
        {
            JObject configuration;
            lock (StandInNetwork.Current.Lock)
            {
                configuration = (JObject)State.DeepClone();
            }
            configuration.Remove("password");
            File.WriteAllText(filePath, new JObject { [FormatKey] = configuration }.ToString());
            return Task.CompletedTask;
        }

        /// <summary>Applies a hardware configuration file to the system; returns what it set.</summary>
        public Task<IReadOnlyList<string>> ImportConfigurationAsync(string filePath)
        {
            var configuration = (JObject.Parse(File.ReadAllText(filePath))[FormatKey] as JObject)
                ?? throw new InvalidDataException($"{filePath} is not a hardware configuration file.");
            var applied = new List<string>();
            lock (StandInNetwork.Current.Lock)
            {
                var state = State;
                foreach (var property in configuration.Properties().Where(p => !NotConfiguration.Contains(p.Name)))
                {
                    state[property.Name] = property.Value.DeepClone();
                    applied.Add($"{property.Name} = {property.Value.ToString(Newtonsoft.Json.Formatting.None)}");
                }
            }
            return Task.FromResult<IReadOnlyList<string>>(applied);
        }
    }
}
