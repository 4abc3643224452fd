/*
 * Declares one release-ready toggle in the remote management category that makes remote target
 * discovery use System Configuration instead of SMS. Its on/off state is read through a value
 * cache that is created once in a static field.
 */
using NationalInstruments.Core;
using NationalInstruments.FeatureToggles;

namespace NationalInstruments.Restricted.FeatureToggles
{
#pragma warning disable CS1591
    /// <summary>
    /// Feature toggles for remote management.
    /// </summary>
    [ExportFeatureToggles]
    [ExposeFeatureToggle(RemoteManagementCategory, UseSystemConfigurationDescription, UseSystemConfiguration, CodeReadiness.Release)]
    public class RemoteManagementFeatureToggles : FeatureTogglesProvider<RemoteManagementFeatureToggles>
    {
        private const string RemoteManagementCategory = "Remote System Management";
        private const string RemoteManagementFeaturePrefix = "RemoteManagement.FeatureToggle.";

        private const string UseSystemConfigurationDescription = "Enables using System Configuration instead of SMS for discovering remote targets.";
        /// <summary>
        /// The key is the prefix plus the name,
        /// RemoteManagement.FeatureToggle.UseSystemConfiguration, and the ExposeFeatureToggle
        /// attribute above uses the same constant.
        /// </summary>
        public const string UseSystemConfiguration = RemoteManagementFeaturePrefix + "UseSystemConfiguration";
        private static readonly FeatureToggleValueCache _useSystemConfiguration = CreateFeatureToggleValueCache(UseSystemConfiguration);
        public static bool IsUseSystemConfigurationEnabled => _useSystemConfiguration.IsEnabled;
    }
}
