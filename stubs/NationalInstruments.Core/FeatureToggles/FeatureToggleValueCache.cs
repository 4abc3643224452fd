// Stand-in for the host's feature-toggle store: the toggles a run turns on, and a cached read of one.
using System.Collections.Generic;

namespace NationalInstruments.FeatureToggles
{
    /// <summary>The feature toggles that are on in this process.</summary>
    public static class FeatureToggleSettings
    {
        private static readonly HashSet<string> _enabled = new HashSet<string>();

        /// <summary>Turns the named toggles on.</summary>
        public static void Enable(IEnumerable<string> names)
        {
            lock (_enabled)
            {
                _enabled.UnionWith(names);
            }
        }

        /// <summary>Turns the named toggles off.</summary>
        public static void Disable(IEnumerable<string> names)
        {
            lock (_enabled)
            {
                _enabled.ExceptWith(names);
            }
        }

        /// <summary>Gets whether the named toggle is on.</summary>
        public static bool IsEnabled(string name)
        {
            lock (_enabled)
            {
                return _enabled.Contains(name);
            }
        }
    }

    /// <summary>A read of one feature toggle.</summary>
    public sealed class FeatureToggleValueCache
    {
        private readonly string _name;

        public FeatureToggleValueCache(string name)
        {
            _name = name;
        }

        /// <summary>Gets whether the toggle is on.</summary>
        public bool IsEnabled => FeatureToggleSettings.IsEnabled(_name);
    }
}
