/*
 * Records software operations as usage-data user actions. Each public method names an action and
 * passes its fields as name-value pairs to Log, which builds one metadata record, attaches every
 * pair as custom metadata and logs the record in one call. Numbers are written with the invariant
 * culture, so the recorded text does not depend on the user's locale.
 */
using System.Globalization;
using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.UsageDataLogging;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Usage-data (customer experience) logging of software operations, sent as user actions
    /// through the host's usage-data logging.
    /// </summary>
    internal static class CeipLogging
    {
        /// <summary>
        /// The method reads the text of settings, so a null settings throws NullReferenceException
        /// before anything is logged.
        /// </summary>
        public static void LogFormatOperation(string systemImageId, string systemImageVersion, string productName, NetworkInterfaceSettings settings, int hresult, string errorMessage)
        {
            Log("FormatOperation", ("SystemImageId", systemImageId), ("SystemImageVersion", systemImageVersion), ("ProductName", productName),
                ("NetworkInterfaceSettings", settings.ToString()), ("HResult", hresult.ToString(CultureInfo.InvariantCulture)), ("ErrorMessage", errorMessage));
        }

        public static void LogFailedInstallOperation(string systemImageTitle, string systemImageVersion, string productName, int hresult, string errorMessage)
        {
            Log("FailedInstallOperation", ("SystemImageTitle", systemImageTitle), ("SystemImageVersion", systemImageVersion), ("ProductName", productName),
                ("HResult", hresult.ToString(CultureInfo.InvariantCulture)), ("ErrorMessage", errorMessage));
        }

        /// <summary>
        /// The four accessibility values are logged as the caller passed them, with no conversion.
        /// </summary>
        public static void LogFeedAccessibilityCheck(string targetAccessibility, string hostRepositoryAccessibility, string hostProxyAccessibility, string possibleSources)
        {
            Log("FeedAccessibilityCheck", ("TargetAccessibility", targetAccessibility), ("HostRepositoryAccessibility", hostRepositoryAccessibility),
                ("HostProxyAccessibility", hostProxyAccessibility), ("PossibleSources", possibleSources));
        }

        /// <summary>
        /// The pairs are added in the order given, and each call logs exactly one user action, even
        /// when no pairs are passed.
        /// </summary>
        private static void Log(string actionName, params (string Name, string Value)[] values)
        {
            var metadata = UserActionMetadataHelper.Create(actionName, CommandSourceType.Exposed, nameof(CeipLogging));
            foreach (var (name, value) in values)
            {
                metadata.AddCustomMetadata(name, value);
            }

            UserActionUsageEvent.LogUserAction(metadata);
        }
    }
}
