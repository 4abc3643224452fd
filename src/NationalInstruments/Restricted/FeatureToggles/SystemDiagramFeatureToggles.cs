using NationalInstruments.Core;
using NationalInstruments.FeatureToggles;

namespace NationalInstruments.Restricted.FeatureToggles
{
#pragma warning disable CS1591
    /// <summary>
    /// Feature toggles for the system diagram.
    /// </summary>
    [ExportFeatureToggles]
    [ExposeFeatureToggle(SystemDiagramCategory, TechnicalSupportFileViewDescription, TechnicalSupportFileView, CodeReadiness.Incomplete)]
    public class SystemDiagramFeatureToggles : FeatureTogglesProvider<SystemDiagramFeatureToggles>
    {
        private const string SystemDiagramCategory = "System Diagram";
        private const string SystemDiagramFeaturePrefix = "SystemDiagram.FeatureToggle.";

        private const string TechnicalSupportFileViewDescription = "Enables opening a technical support report as a read-only system.";
        /// <summary>
        /// The full toggle key is "SystemDiagram.FeatureToggle.TechnicalSupportFileView".
        /// </summary>
        public const string TechnicalSupportFileView = SystemDiagramFeaturePrefix + "TechnicalSupportFileView";
        /// <summary>
        /// The value is read through a cache created once per process in the static initializer.
        /// </summary>
        private static readonly FeatureToggleValueCache _technicalSupportFileView = CreateFeatureToggleValueCache(TechnicalSupportFileView);
        public static bool IsTechnicalSupportFileViewEnabled => _technicalSupportFileView.IsEnabled;
    }
}
