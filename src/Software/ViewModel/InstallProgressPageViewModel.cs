/*
 * Runs the install and uninstall for the software dialog and shows progress as a timestamped log.
 * The constructor stores the chosen components and turns off Back and Next. InitializeAsync makes
 * this page active and animates the title while the model runs the operation. It then moves to the
 * success page, or to the failure page when a SystemConfigurationException is thrown. Model
 * updates pass through a visitor into AddMessage, which moves the current line into the history
 * before showing the new one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class InstallProgressPageViewModel : BasePageViewModel
    {
        public InstallProgressPageViewModel(
            IPageNavigator pageNavigator,
            SoftwareManagementModel softwareManagementModel,
            IReadOnlyList<SoftwareComponent> softwareToAdd,
            string[] softwareToRemove,
            bool includeRecommendedPackages)
            : base(pageNavigator, SoftwareDialogPage.InstallProgress, MultistageDialogState.RunningOperation)
        {
            _softwareManagementModel = softwareManagementModel;
            _softwareToAdd = softwareToAdd;
            _softwareToRemove = softwareToRemove;
            _includeRecommendedPackages = includeRecommendedPackages;

            OperationDescription = string.Format(
                CultureInfo.CurrentCulture,
                LocalizedStrings.InstallDialog_UpdatingSoftware,
                softwareManagementModel.Hostname);

            // Back and Next stay off here; the page moves on by itself from InitializeAsync once
            // the operation ends.
            NavigateBackCommand.SetCanExecute(false);
            NavigateNextCommand.SetCanExecute(false);

            // Seeds the log with a timestamped first line, so the first AddMessage has a line to
            // move into PreviousSteps.
            CurrentStep = GetMessageWithTimestamp(LocalizedStrings.InstallDialog_InstallProgress_StartingInstall);

            CannotCloseApplicationWarningMessage = string.Format(
                CultureInfo.CurrentCulture,
                LocalizedStrings.InstallDialog_CannotCloseApplicationFormat,
                _softwareManagementModel.CurrentApplicationName);
        }

        private readonly SoftwareManagementModel _softwareManagementModel;
        private readonly IReadOnlyList<SoftwareComponent> _softwareToAdd;
        private readonly string[] _softwareToRemove;
        private readonly bool _includeRecommendedPackages;

        private string _currentStep;
        private string _previousSteps;
        private string _titleText;
        private bool _showDetails;

        public string TitleText
        {
            get { return _titleText; }
            set { SetPropertyValue(ref _titleText, value); }
        }

        public string PreviousSteps
        {
            get { return _previousSteps; }
            set { SetPropertyValue(ref _previousSteps, value); }
        }

        public string CurrentStep
        {
            get { return _currentStep; }
            set { SetPropertyValue(ref _currentStep, value); }
        }

        public bool ShowDetails
        {
            get { return _showDetails; }
            set { SetPropertyValue(ref _showDetails, value); }
        }

        public string CannotCloseApplicationWarningMessage { get; }

        public override async Task InitializeAsync(bool showProgress)
        {
            try
            {
                PageNavigator.SetActiveViewModel(this);
                // The using block disposes the animator, which writes the title through the
                // callback, as soon as the operation ends or throws, before any next page is
                // created.
                using (new EllipsisAnimator(OperationDescription, t => TitleText = t))
                {
                    await _softwareManagementModel.InstallUninstallComponentsAsync(_softwareToAdd, _softwareToRemove, _includeRecommendedPackages, CreateProgress());
                }

                InstallSucceededPageViewModel nextPage = new InstallSucceededPageViewModel(PageNavigator, _softwareManagementModel.Hostname);
                await nextPage.InitializeAsync();
            }
            catch (SystemConfigurationException ex)
            {
                // Only SystemConfigurationException leads to the failure page; any other exception
                // propagates out of InitializeAsync.
                InstallFailedPageViewModel nextPage = new InstallFailedPageViewModel(PageNavigator, ex.FormatUserVisibleMessage(), _softwareManagementModel.Hostname);
                await nextPage.InitializeAsync();
            }
        }

        private IProgress<ISystemOperationUpdate> CreateProgress()
        {
            // A download is logged as "Downloading " plus the file, a processed-component string
            // is logged as given, and a restart is logged only when it goes into run mode.
            SystemOperationUpdateVisitor updateVisitor = new SystemOperationUpdateVisitor
            {
                WhenDownloadingFile = file => AddMessage("Downloading " + file),
                WhenProcessingComponent = AddMessage,
                WhenBeginningRestart = isIntoRunMode =>
                {
                    if (isIntoRunMode)
                    {
                        AddMessage(LocalizedStrings.InstallDialog_RestartingSystem);
                    }
                },
            };

            return updateVisitor.ToProgress();
        }

        private void AddMessage(string message)
        {
            // Example: with CurrentStep "t0 - Starting", AddMessage("x") makes PreviousSteps "t0 -
            // Starting" plus a newline and CurrentStep "t1 - x".
            PreviousSteps += CurrentStep + Environment.NewLine;
            CurrentStep = GetMessageWithTimestamp(message);
        }

        private string GetMessageWithTimestamp(string message)
        {
            // Uses the current culture's long time pattern "T", so message "x" at 2:05:09 PM under
            // en-US becomes "2:05:09 PM - x".
            return DateTime.Now.ToString("T", CultureInfo.CurrentCulture) + " - " + message;
        }
    }
}
