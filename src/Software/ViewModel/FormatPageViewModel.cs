/*
 * Runs the format as a page that starts working as soon as it is initialized. InitializeAsync
 * calls the model's FormatAsync with a progress object whose callbacks rewrite CurrentStep and
 * PercentComplete as the target reports each phase. A SystemConfigurationException or
 * RegistrationException turns the same instance into the FormatFailed page, with the error text
 * and a Close button, and makes it active again. On success, it builds the set-password page with
 * a localized success message and initializes it.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Formats the target with the chosen image while showing each step. On success the wizard goes
    /// on to the set-password page; on failure this page turns into the format-failed page.
    /// </summary>
    internal sealed class FormatPageViewModel : BasePageViewModel
    {
        private readonly SoftwareManagementModel _softwareManagementModel;
        private string _currentStep;
        private int _percentComplete;
        private string _errorMessage;

        public FormatPageViewModel(IPageNavigator pageNavigator, SoftwareManagementModel softwareManagementModel, SoftwareComponent systemImage)
            : base(pageNavigator, SoftwareDialogPage.FormatProgress, MultistageDialogState.RunningOperation)
        {
            _softwareManagementModel = softwareManagementModel;
            SystemImage = systemImage;
            OperationDescription = LocalizedStrings.FormatDialog_InProgressDescription;
            CurrentStep = LocalizedStrings.FormatDialog_FormattingSimpleProgress;

            // The format cannot be stopped; closing only hides the dialog while it runs.
            CloseCommand.Text = LocalizedStrings.Dialog_HideButton;
        }

        public override string LearnMoreTopic => "formatrt";

        public SoftwareComponent SystemImage { get; }

        public string CurrentStep
        {
            get => _currentStep;
            private set => SetPropertyValue(ref _currentStep, value);
        }

        public int PercentComplete
        {
            get => _percentComplete;
            private set => SetPropertyValue(ref _percentComplete, value);
        }

        /// <summary>
        /// The error text shown on the format-failed page.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetPropertyValue(ref _errorMessage, value);
        }

        public override async Task InitializeAsync(bool showProgress)
        {
            // The base initialization runs first, with the caller's showProgress flag, before the
            // format starts.
            await base.InitializeAsync(showProgress);
            try
            {
                // While this await is pending, the progress callbacks update the step text and
                // percentage. Exceptions of other types propagate out of InitializeAsync
                // unchanged.
                await _softwareManagementModel.FormatAsync(SystemImage, CreateProgress());
            }
            catch (Exception ex) when (ex is SystemConfigurationException || ex is RegistrationException)
            {
                // A registration error comes from registering the target again after the format.
                ErrorMessage = (ex as SystemConfigurationException)?.FormatUserVisibleMessage() ?? ex.Message;
                // The page switches to FormatFailed in place. The description, step and Close
                // label change, DialogStateIfHidden becomes Error, and SetActiveViewModel shows
                // this instance again. The return skips the set-password page.
                OperationDescription = LocalizedStrings.FormatDialog_FailedDescription;
                CurrentStep = LocalizedStrings.FormatDialog_FormatFailed_SeeDetails;
                CloseCommand.Text = LocalizedStrings.Dialog_CloseButton;
                DialogStateIfHidden = MultistageDialogState.Error;
                Page = SoftwareDialogPage.FormatFailed;
                PageNavigator.SetActiveViewModel(this);
                return;
            }

            // The host name is formatted into the success text, which the set-password page is
            // given to show.
            var successMessage = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.FormatDialog_SuccessDescription, _softwareManagementModel.Hostname);
            var setPasswordPage = new SetPasswordPageViewModel(PageNavigator, _softwareManagementModel, successMessage);
            // On success this page calls no SetActiveViewModel itself. It only builds the
            // set-password page and awaits that page's initialization.
            await setPasswordPage.InitializeAsync();
        }

        private IProgress<ISystemOperationUpdate> CreateProgress()
        {
            // The download and processing callbacks ignore their file or component and show a
            // fixed step text. The restart callback ignores its run-mode flag. Only the percentage
            // callback changes PercentComplete, which is not reset between steps.
            var updateVisitor = new SystemOperationUpdateVisitor
            {
                WhenBeginningFormat = () => CurrentStep = LocalizedStrings.FormatDialog_FormatAction_Format_Verbose,
                WhenDownloadingFile = file => CurrentStep = LocalizedStrings.FormatDialog_FormatAction_DownloadImage_Verbose,
                WhenProcessingComponent = component => CurrentStep = LocalizedStrings.FormatDialog_FormatAction_ApplyImage_Verbose,
                WhenOperationProgressUpdated = percent => PercentComplete = percent,
                WhenBeginningRestart = isIntoRunMode => CurrentStep = LocalizedStrings.FormatDialog_FormatAction_Restart_Verbose,
                WhenBeginningRegistration = () => CurrentStep = LocalizedStrings.FormatDialog_FormatAction_Register_Verbose,
            };
            // ToProgress adapts the visitor into the IProgress that FormatAsync takes.
            return updateVisitor.ToProgress();
        }
    }
}
