// Stand-in for the host's PreferencesHelper: the user's preferences, kept for the run.
using System;
using System.Collections.Generic;

namespace NationalInstruments.Core
{
    public static class PreferencesHelper
    {
        private static readonly Dictionary<string, string> _preferences = new Dictionary<string, string>();

        public static string GetPreference(Type owner, string key, string defaultValue)
        {
            lock (_preferences)
            {
                return _preferences.TryGetValue(owner.FullName + "/" + key, out var value) ? value : defaultValue;
            }
        }

        public static void SetPreference(Type owner, string key, string value)
        {
            lock (_preferences)
            {
                _preferences[owner.FullName + "/" + key] = value;
            }
        }
    }
}
