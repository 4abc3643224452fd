/*
 * A system image choice for when no package was found: it passes null for both base arguments,
 * reports itself as not installed but supported, and shows a fixed title, details text and
 * warning.
 */
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Represents the choice when no package was found.
    /// </summary>
    internal sealed class ZeroFoundChoice : SystemImageChoice
    {
        public ZeroFoundChoice() : base(null, null)
        {
            IsCurrentlyInstalled = false;
            IsSupportedByCurrentApplication = true;
        }

        public override string Title => LocalizedStrings.SystemImage_ZeroFoundTitle;

        public override string DetailsSubTitle => LocalizedStrings.SystemImage_ZeroFoundDetails;

        public override bool ShouldShowWarning => true;

        /// <summary>
        /// Ignores the application name and version, so the warning is the same string in every
        /// case.
        /// </summary>
        public override string FormatWarningMessage(string currentApplicationName, string currentApplicationVersion) => LocalizedStrings.SystemImage_ZeroFoundWarning;
    }
}
