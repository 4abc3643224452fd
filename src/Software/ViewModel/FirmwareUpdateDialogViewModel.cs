/*
 * Fills in the software wizard for firmware updates. It supplies a FirmwareUpdateModel built over
 * the given session, and a first page that is the firmware selection page. That page works on the
 * shared SoftwareManagementModel and receives the wizard itself as its page navigator.
 */
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// State behind the Firmware Update wizard: the user chooses a firmware file, the target is
    /// updated through its session, and the result is shown.
    /// </summary>
    internal sealed class FirmwareUpdateDialogViewModel : ManageSoftwareDialogViewModel
    {
        public FirmwareUpdateDialogViewModel(
            IRemoteSystemAccessInformation accessInformation,
            IApplicationIntegration applicationIntegration,
            ISystemConfigurationSessionFactory sessionFactory,
            ISessionCreationInteractionStrategy sessionStrategy,
            IRegistry registry,
            IHelpTopicProvider helpTopicProvider)
            : base(accessInformation, applicationIntegration, sessionFactory, sessionStrategy, registry, helpTopicProvider)
        {
        }

        /// <summary>
        /// The title reuses the Format dialog's firmware-update button string.
        /// </summary>
        public override string Title => LocalizedStrings.FormatDialog_FirmwareUpdateButton;

        public override RemoteSystemDialogTypes DialogType => RemoteSystemDialogTypes.FirmwareUpdate;

        /// <summary>
        /// A new model is made for each session passed in. It holds that session for the update.
        /// </summary>
        protected override IFirmwareUpdateModel CreateFirmwareModel(ISystemConfigurationSession session) => new FirmwareUpdateModel(session);

        /// <summary>
        /// Passing this wizard as the IPageNavigator lets the page show progress, switch itself to
        /// the results page and request the wizard's close.
        /// </summary>
        protected override BasePageViewModel CreateFirstPage() => new FirmwareUpdateCommonViewModel(this, SoftwareManagementModel);
    }
}
