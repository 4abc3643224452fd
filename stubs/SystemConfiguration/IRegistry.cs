// Stand-in for the host's IRegistry: reads and writes settings by hive, key and value name.
using Microsoft.Win32;

namespace NationalInstruments.SystemConfiguration
{
    public interface IRegistry
    {
        /// <summary>Gets a value, or null when it is not set.</summary>
        object GetValue(RegistryHive hive, string keyPath, string valueName);

        void SetValue(RegistryHive hive, string keyPath, string valueName, object value);
    }
}
