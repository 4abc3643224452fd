// Stand-in for the host's registry access: keeps the values in a JSON file (by default
// "standin-registry.json" in the temporary folder), one object per hive and key.
using System.ComponentModel.Composition;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemConfiguration
{
    [Export(typeof(IRegistry))]
    public sealed class FileRegistry : IRegistry
    {
        private readonly string _filePath;

        [ImportingConstructor]
        public FileRegistry()
            : this(Path.Combine(Path.GetTempPath(), "standin-registry.json"))
        {
        }

        public FileRegistry(string filePath)
        {
            _filePath = filePath;
        }

        public object GetValue(RegistryHive hive, string keyPath, string valueName)
        {
            return (Load()[$@"{hive}\{keyPath}"]?[valueName] as JValue)?.Value;
        }

        public void SetValue(RegistryHive hive, string keyPath, string valueName, object value)
        {
            lock (this)
            {
                var root = Load();
                var key = root[$@"{hive}\{keyPath}"] as JObject ?? (JObject)(root[$@"{hive}\{keyPath}"] = new JObject());
                // Values are stored as JSON here, so a whole number comes back from GetValue as a
                // long, not the int a registry DWORD gives.
                key[valueName] = JToken.FromObject(value);
                File.WriteAllText(_filePath, root.ToString());
            }
        }

        private JObject Load() => File.Exists(_filePath) ? JObject.Parse(File.ReadAllText(_filePath)) : new JObject();
    }
}
