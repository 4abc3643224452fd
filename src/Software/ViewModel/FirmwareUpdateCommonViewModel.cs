/*
 * Runs the firmware update as one page object that changes role. On the selection page, Next stays
 * off until a non-blank path is set. Next then hands the path to the model's firmware update while
 * the navigator shows progress, including percentages. Afterwards the same instance becomes the
 * FirmwareUpdateResults page, with its description, details and DialogStateIfHidden set from the
 * outcome, and is made active again. Close after a successful update closes the wizard with a true
 * result; otherwise the base close runs.
 */
using System.Globalization;
using System.Threading.Tasks;
using NationalInstruments.Controls;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// The firmware pages: the user chooses a firmware file, the model installs it on the target,
    /// and this page turns into the results page.
    /// </summary>
    internal sealed class FirmwareUpdateCommonViewModel : BasePageViewModel
    {
        private readonly SoftwareManagementModel _softwareManagementModel;
        private string _firmwareFilePath;
        private string _resultDetails;

        public FirmwareUpdateCommonViewModel(IPageNavigator pageNavigator, SoftwareManagementModel softwareManagementModel)
            : base(pageNavigator, SoftwareDialogPage.FirmwareSelection, MultistageDialogState.Normal)
        {
            _softwareManagementModel = softwareManagementModel;
            OperationDescription = LocalizedStrings.InstallDialog_FirmwareSelection_Instruction;

            // Next stays disabled until a file is chosen.
            NavigateNextCommand.SetCanExecute(false);
            NavigateNextCommand.Text = LocalizedStrings.FirmwareDialog_UpdateButton;
        }

        /// <summary>
        /// The filter of the file browser that picks the firmware file.
        /// </summary>
        public FileDialogFilter FileFilter { get; } = new FileDialogFilter(LocalizedStrings.FirmwareDialog_UpdateButton, "*.cfg");

        public string FirmwareFilePath
        {
            get => _firmwareFilePath;
            set
            {
                if (SetPropertyValue(ref _firmwareFilePath, value))
                {
                    // Whitespace counts as no file: "  " disables Next, while any other text
                    // enables it. The file itself is not checked here.
                    NavigateNextCommand.CanExecute = !string.IsNullOrWhiteSpace(value);
                }
            }
        }

        /// <summary>
        /// The error text shown on the results page when the update failed.
        /// </summary>
        public string ResultDetails
        {
            get => _resultDetails;
            private set => SetPropertyValue(ref _resultDetails, value);
        }

        protected override async Task OnNextAsync()
        {
            // RunningOperation is set before the update starts; it becomes Success or Error once
            // the update ends.
            DialogStateIfHidden = MultistageDialogState.RunningOperation;
            PageNavigator.ShowProgress(LocalizedStrings.FirmwareDialog_FirmwareAction_Verbose, _softwareManagementModel.Hostname, true);
            try
            {
                // Each percentage reported by the update calls ShowProgress again with the same
                // text and host name, plus the percent.
                await _softwareManagementModel.FirmwareModel.UpdateFirmwareAsync(FirmwareFilePath, new SystemOperationUpdateVisitor
                {
                    WhenOperationProgressUpdated = percent => PageNavigator.ShowProgress(LocalizedStrings.FirmwareDialog_FirmwareAction_Verbose, _softwareManagementModel.Hostname, true, percent),
                }.ToProgress());
                OperationDescription = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.InstallDialog_SoftwareUpdateSucceeded, _softwareManagementModel.Hostname);
                DialogStateIfHidden = MultistageDialogState.Success;
            }
            catch (SystemConfigurationException ex)
            {
                // Only a SystemConfigurationException becomes an error result. Any other exception
                // leaves OnNextAsync, and the page is not switched to results.
                OperationDescription = LocalizedStrings.FirmwareDialog_FailedToUpdateFirmware;
                ResultDetails = ex.FormatUserVisibleMessage();
                DialogStateIfHidden = MultistageDialogState.Error;
            }

            // These steps run after either outcome: Next is disabled and collapsed, Close is
            // relabelled, and the page switches to results before SetActiveViewModel shows this
            // same instance again.
            NavigateNextCommand.SetCanExecute(false, System.Windows.Visibility.Collapsed);
            CloseCommand.Text = LocalizedStrings.Dialog_CloseButton;
            Page = SoftwareDialogPage.FirmwareUpdateResults;
            PageNavigator.SetActiveViewModel(this);
        }

        protected override void OnClose()
        {
            // Success holds only after OnNextAsync reached its success branch. On the selection
            // page or after an error, the base close runs instead.
            if (DialogStateIfHidden == MultistageDialogState.Success)
            {
                PageNavigator.RequestClose(true);
                return;
            }

            base.OnClose();
        }
    }
}
