using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Usage-data (customer experience) logging of software operations. No usage data is collected
    /// in this build, so these calls record nothing.
    /// </summary>
    internal static class CeipLogging
    {
        public static void LogFormatOperation(string systemImageId, string systemImageVersion, string productName, NetworkInterfaceSettings settings, int hresult, string errorMessage)
        {
        }

        public static void LogFailedInstallOperation(string systemImageTitle, string systemImageVersion, string productName, int hresult, string errorMessage)
        {
        }

        public static void LogFeedAccessibilityCheck(string targetAccessibility, string hostRepositoryAccessibility, string hostProxyAccessibility, string possibleSources)
        {
        }
    }
}
