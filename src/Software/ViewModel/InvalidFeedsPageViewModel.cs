using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Close-only page shown when the target's feeds cannot be used: either the feeds that cannot be
    /// reached, or the error met while reading them.
    /// </summary>
    internal sealed class InvalidFeedsPageViewModel : OfflineTroubleshootingPageViewModel
    {
        public InvalidFeedsPageViewModel(IPageNavigator pageNavigator, SystemConfigurationException exception, IRemoteSystemAccessInformation accessInformation)
            : this(pageNavigator, Enumerable.Empty<string>(), accessInformation)
        {
            ExceptionMessage = exception.FormatUserVisibleMessage();
        }

        public InvalidFeedsPageViewModel(IPageNavigator pageNavigator, IEnumerable<string> inaccessibleUris, IRemoteSystemAccessInformation accessInformation)
            : base(pageNavigator, SoftwareDialogPage.InvalidFeeds)
        {
            InaccessibleFeedUris = inaccessibleUris.ToList();
            SystemAddress = accessInformation.Addresses.FirstOrDefault() ?? string.Empty;
        }

        public override string OperationDescription => LocalizedStrings.InstallDialog_InvalidFeedsMessage;

        public IReadOnlyList<string> InaccessibleFeedUris { get; }

        public bool HasInaccessibleFeedUris => InaccessibleFeedUris.Count > 0;

        /// <summary>
        /// The error met while reading the feeds; null when the feeds were read but cannot be reached.
        /// </summary>
        public string ExceptionMessage { get; }

        /// <summary>
        /// The address of the target whose feeds must be corrected.
        /// </summary>
        public string SystemAddress { get; }

        public override bool ShowSystemImageHeader => false;
    }
}
