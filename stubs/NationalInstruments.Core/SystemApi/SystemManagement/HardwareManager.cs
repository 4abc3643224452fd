// Stand-in for the host's HardwareManager: the back end of one system's hardware. It writes the
// system's hardware configuration (which hardware: hostName, productName, serialNumber; its
// configuration: comment, timeZone, utcOffset and the System API "resources") to a file, and applies
// the configuration of such a file to a system.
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

        /// <summary>The keys that tell which hardware the file was written from.</summary>
        private static readonly string[] HardwareKeys = { "hostName", "productName", "serialNumber" };

        /// <summary>The keys of the configuration: comment, clock and the System API resources with their attributes.</summary>
        private static readonly string[] ConfigurationKeys = { "comment", "timeZone", "utcOffset", "resources" };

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
            var configuration = new JObject();
            lock (StandInNetwork.Current.Lock)
            {
                var state = State;
                foreach (var key in HardwareKeys.Concat(ConfigurationKeys).Where(k => state[k] != null))
                {
                    configuration[key] = state[key].DeepClone();
                }
            }
            File.WriteAllText(filePath, new JObject { [FormatKey] = configuration }.ToString());
            return Task.CompletedTask;
        }

        /// <summary>Applies the configuration of a hardware configuration file to the system; returns what it did.</summary>
        public Task<IReadOnlyList<string>> ImportConfigurationAsync(string filePath)
        {
            JObject configuration;
            try
            {
                configuration = JObject.Parse(File.ReadAllText(filePath))[FormatKey] as JObject;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                configuration = null;
            }
            if (configuration == null)
            {
                throw new InvalidDataException($"{filePath} is not a hardware configuration file.");
            }
            var log = new List<string> { "from " + string.Join(" ", HardwareKeys.Select(k => (string)configuration[k])) };
            lock (StandInNetwork.Current.Lock)
            {
                var state = State;
                foreach (var key in ConfigurationKeys.Where(k => configuration[k] != null))
                {
                    state[key] = configuration[key].DeepClone();
                    log.Add($"{key} = {configuration[key].ToString(Newtonsoft.Json.Formatting.None)}");
                }
            }
            return Task.FromResult<IReadOnlyList<string>>(log);
        }
    }
}
