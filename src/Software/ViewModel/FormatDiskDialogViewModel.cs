using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// State behind the Format Disk wizard: the software wizard started at the system image choice.
    /// Keeping the installed image goes on to the programming environment.
    /// </summary>
    internal sealed class FormatDiskDialogViewModel : ManageSoftwareDialogViewModel
    {
        public FormatDiskDialogViewModel(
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
        /// Whether the user went on to format the target with another base system image; the
        /// launcher hands this to the host with the dialog's result.
        /// </summary>
        public bool ChangeBaseSystemImageRequested { get; private set; }

        public override string Title => LocalizedStrings.FormatDialogTitle;

        public override RemoteSystemDialogTypes DialogType => RemoteSystemDialogTypes.FormatDisk;

        protected override BasePageViewModel CreateFirstPage() =>
            new SystemImageSelectionPageViewModel(this, SoftwareManagementModel, SoftwareDialogPage.EnvironmentSelection);

        public override void SetActiveViewModel(IPageViewModel pageViewModel)
        {
            // Only choosing an image other than the installed one leads to the format page.
            ChangeBaseSystemImageRequested |= pageViewModel.Page == SoftwareDialogPage.FormatProgress;
            base.SetActiveViewModel(pageViewModel);
        }
    }
}
