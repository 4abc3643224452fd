using System;
using System.Globalization;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Serves as an action to walk the user through offline feed searching options when a
    /// package installation cannot find its needed packages.
    /// </summary>
    internal sealed class OfflineFeedPromptPageViewModel : BasePageViewModel
    {
        private string _localOptionSelectedPort;
        private string _proxyOptionSelectedPort;
        private string _proxySelectedPortErrorMessage;
        private string _localSelectedPortErrorMessage;
        private string _titleMessage;
        private string _detailsMessage;
        private FeedConnectionSources _selectedInstallOption;

        public OfflineFeedPromptPageViewModel(IPageNavigator pageNavigator, SoftwareManagementModel softwareManagementModel) : base(pageNavigator, SoftwareDialogPage.OfflineFeedPrompt, MultistageDialogState.BeforeLastProgressPage)
        {
            SoftwareManagementModel = softwareManagementModel;

            // Set the port numbers to the default port number.
            var defaultPortNumber = OfflineFeedModel.Port.ToString(CultureInfo.CurrentCulture);
            ProxyOptionSelectedPort = defaultPortNumber;
            LocalOptionSelectedPort = defaultPortNumber;

            NavigateBackCommand.SetCanExecute(false, System.Windows.Visibility.Collapsed);

            NavigateNextCommand.SetCanExecute(true, System.Windows.Visibility.Visible);
            NavigateNextCommand.Text = LocalizedStrings.Dialog_OkButton;

            CloseCommand.CanExecute = true;

            OperationDescription = FormatDescriptionWithHostname(LocalizedStrings.OfflineFeedPromptPage_DescriptionFormat);
        }

        /// <summary>
        /// Indicates an anchor in the documentation related to the result of this task.
        /// </summary>
        public override string LearnMoreTopic => "installpkg";

        /// <summary>
        /// The model for the overall software management component.
        /// </summary>
        public SoftwareManagementModel SoftwareManagementModel { get; }

        /// <summary>
        /// The model for hosting and validating offline feeds
        /// </summary>
        public OfflineFeedModel OfflineFeedModel => SoftwareManagementModel.OfflineFeedModel;

        /// <summary>
        /// Port for proxy offline feed option.
        /// </summary>
        public string ProxyOptionSelectedPort
        {
            get => _proxyOptionSelectedPort;
            set
            {
                // Errors are cleared only when the value actually changes; setting the same text
                // again leaves the message visible.
                if (SetPropertyValue(ref _proxyOptionSelectedPort, value))
                {
                    // Anything we set the selected port to would invalidate the current error message.
                    ProxyOptionSelectedPortErrorMessage = null;
                }
            }
        }

        /// <summary>
        /// Error message for validation failure when choosing the proxy option.
        /// </summary>
        public string ProxyOptionSelectedPortErrorMessage
        {
            get => _proxySelectedPortErrorMessage;
            set
            {
                if (SetPropertyValue(ref _proxySelectedPortErrorMessage, value))
                {
                    // The HasError property is derived from the message, so its change must be
                    // raised alongside the message's.
                    NotifyPropertyChanged(nameof(ProxyOptionSelectedPortHasError));
                }
            }
        }

        /// <summary>
        /// Whether or not ProxyOptionSelectedPort has an error. 
        /// </summary>
        public bool ProxyOptionSelectedPortHasError => !string.IsNullOrEmpty(ProxyOptionSelectedPortErrorMessage);

        /// <summary>
        /// Port for local offline feed option.
        /// </summary>
        public string LocalOptionSelectedPort
        {
            get => _localOptionSelectedPort;
            set
            {
                if (SetPropertyValue(ref _localOptionSelectedPort, value))
                {
                    LocalOptionSelectedPortErrorMessage = null;
                }
            }
        }

        /// <summary>
        /// Error message for validation failure when choosing the local option.
        /// </summary>
        public string LocalOptionSelectedPortErrorMessage
        {
            get => _localSelectedPortErrorMessage;
            set
            {
                if (SetPropertyValue(ref _localSelectedPortErrorMessage, value))
                {
                    NotifyPropertyChanged(nameof(LocalOptionSelectedPortHasError));
                }
            }
        }

        /// <summary>
        /// Whether or not LocalOptionSelectedPort has an error. 
        /// </summary>
        public bool LocalOptionSelectedPortHasError => !string.IsNullOrEmpty(LocalOptionSelectedPortErrorMessage);

        /// <summary>
        /// Option selected by the user.
        /// </summary>
        public FeedConnectionSources SelectedInstallOption
        {
            get => _selectedInstallOption;
            set
            {
                // Switching options clears both error messages, including when the option does not
                // change, so a stale error never shows on the other option.
                ProxyOptionSelectedPortErrorMessage = null;
                LocalOptionSelectedPortErrorMessage = null;
                SetPropertyValue(ref _selectedInstallOption, value);
            }
        }

        /// <summary>
        /// The title message displayed above the options.
        /// </summary>
        public string TitleMessage
        {
            get => _titleMessage;
            set 
            {
                SetPropertyValue(ref _titleMessage, value);
            }
        }

        /// <summary>
        /// The details message displayed above the options.
        /// </summary>
        public string DetailsMessage
        {
            get => _detailsMessage;
            set
            {
                SetPropertyValue(ref _detailsMessage, value);
            }
        }

        /// <summary>
        /// Convenience bool to show the direct access option.
        /// </summary>
        public bool ShouldShowTargetOption => SupportsFeedConnectionSource(FeedConnectionSources.TargetConnection);

        /// <summary>
        /// Convenience bool to show the proxy option.
        /// </summary>
        public bool ShouldShowProxyOption => SupportsFeedConnectionSource(FeedConnectionSources.HostProxy) && !ShouldShowTargetOption;

        /// <summary>
        /// Convenience bool to show the local option.
        /// </summary>
        public bool ShouldShowLocalOption => SupportsFeedConnectionSource(FeedConnectionSources.HostRepository);

        /// <summary>
        /// Convenience bool to select the correct text option.
        /// </summary>
        public bool MultipleOptionsAvailable => (ShouldShowTargetOption || ShouldShowProxyOption) && ShouldShowLocalOption;

        private bool SupportsFeedConnectionSource(FeedConnectionSources source)
        {
            return OfflineFeedModel.PossibleFeedConnectionSources.HasFlag(source);
        }

        /// <summary>
        /// Attempts to initialize the needed components. 
        /// </summary>
        /// <param name="showProgress">Indicates if this request should be shown in the UI. For regular usage this will always be true.</param>
        public override async Task InitializeAsync(bool showProgress)
        {
            // If we're hosting offline feeds already and they're accessible, then skip ahead to package selection.
            // This can happen if, for example, we get into this stage through the "Change selection". 
            if (!OfflineFeedModel.IsHostingFeeds && OfflineFeedModel.FeedConnectionSource != FeedConnectionSources.None && SupportsFeedConnectionSource(OfflineFeedModel.FeedConnectionSource))
            {
                // Progress is shown only for host-based sources, since a direct target connection
                // starts no web server.
                if (showProgress && OfflineFeedModel.FeedConnectionSource != FeedConnectionSources.TargetConnection)
                {
                    PageNavigator.ShowProgress(LocalizedStrings.InstallDialog_StartingWebServer, false);
                }

                await OfflineFeedModel.EnsureFeedsConnectedAsync(OfflineFeedModel.FeedConnectionSource, false);
            }

            // This is checked again after the reconnect attempt above, so a successful reconnect
            // goes straight to package selection.
            if (OfflineFeedModel.IsHostingFeeds)
            {
                var packageSelectionPage = new PackageSelectionPageViewModel(PageNavigator, SoftwareManagementModel);
                await TryInitializePageAsync(packageSelectionPage, showProgress);
            }
            else
            {
                if (showProgress)
                {
                    var progressString = FormatDescriptionWithHostname(LocalizedStrings.InstallDialog_FeedVerificationProgressFormat);
                    PageNavigator.ShowProgress(progressString, false);
                }

                await InitializeOfflineFeedModelAsync(showProgress);

                var nextPageBasedOnOfflinePossibilities = DetermineAutomaticNextPageFromPossibleSources();

                // We can move forward, go immediately to one of the two pages otherwise we just show this page as normal.
                if (nextPageBasedOnOfflinePossibilities != null)
                {
                    await TryInitializePageAsync(nextPageBasedOnOfflinePossibilities, showProgress);
                }
                else
                {
                    SetTitleAndDescriptionStrings();

                    // Defaults the selection to the first visible option, checked in the same
                    // order as the ShouldShow properties. HostRepository is the fallback even when
                    // the local option is hidden.
                    SelectedInstallOption = ShouldShowTargetOption
                        ? FeedConnectionSources.TargetConnection
                        : ShouldShowProxyOption
                            ? FeedConnectionSources.HostProxy
                            : FeedConnectionSources.HostRepository;

                    PageNavigator.SetActiveViewModel(this);
                }
            }
        }

        private async Task TryInitializePageAsync(BasePageViewModel page, bool showProgress)
        {
            try
            {
                await page.InitializeAsync(showProgress);
            }

            // This unlikely error would occur if the offline feed could not be read.
            catch (SystemConfigurationException exception)
            {
                var invalidFeedsPage = new InvalidFeedsPageViewModel(PageNavigator, exception, SoftwareManagementModel.AccessInformation);
                await invalidFeedsPage.InitializeAsync();
            }
        }

        private async Task InitializeOfflineFeedModelAsync(bool showProgress)
        {
            var initTask = OfflineFeedModel.InitializeAsync();

            // The wait is capped at two seconds so that a fast check never flashes a progress
            // screen; only a slower check falls through and gets one.
            await Task.WhenAny(Task.Delay(TimeSpan.FromSeconds(2)), initTask);

            // If no progress has been shown, show the default. 
            if (!initTask.IsCompleted && showProgress)
            {
                var progressDescription = FormatDescriptionWithHostname(LocalizedStrings.InstallDialog_FeedVerificationProgressFormat);
                PageNavigator.ShowProgress(progressDescription, false);
            }

            // Awaiting the task here rethrows any failure from the model initialization, which the
            // Task.WhenAny above would otherwise have swallowed.
            await initTask;

            // These values are read once the check has finished, so they record its outcome.
            CeipLogging.LogFeedAccessibilityCheck(
                OfflineFeedModel.AggregateTargetAccessibility.ToString(),
                OfflineFeedModel.AggregateHostRepositoryAccessibility.ToString(),
                OfflineFeedModel.AggregateHostProxyAccessibility.ToString(),
                OfflineFeedModel.PossibleFeedConnectionSources.ToString());
        }

        private BasePageViewModel DetermineAutomaticNextPageFromPossibleSources()
        {
            if (OfflineFeedModel.PossibleFeedConnectionSources != FeedConnectionSources.None)
            {
                // Skip this page only if direct target access is the single available option.
                return !ShouldShowTargetOption || MultipleOptionsAvailable ? null : GetNextPage();
            }

            // None of the possible combinations worked, need to determine where the issue went wrong.
            return OfflineFeedModel.CanTargetAccessAnyFeedUsingHost
                ? new InvalidFeedsPageViewModel(PageNavigator, OfflineFeedModel.InaccessibleFeedUris, SoftwareManagementModel.AccessInformation)
                : new OfflineTroubleshootingPageViewModel(PageNavigator);
        }

        private BasePageViewModel GetNextPage()
        {
            // Already have a system image installed.
            if (SoftwareManagementModel.InstalledSystemImage != null)
            {
                return new PackageSelectionPageViewModel(PageNavigator, SoftwareManagementModel);
            }

            return new SystemImageSelectionPageViewModel(PageNavigator, SoftwareManagementModel, SoftwareDialogPage.OfflineFeedPrompt);
        }

        private void SetTitleAndDescriptionStrings()
        {
            // The title stays empty when direct target access is possible and names the offline
            // case otherwise.
            TitleMessage = OfflineFeedModel.PossibleFeedConnectionSources.HasFlag(FeedConnectionSources.TargetConnection)
                ? string.Empty
                : LocalizedStrings.InstallDialog_OfflineTargetInstallation;

            DetailsMessage = MultipleOptionsAvailable
                ? LocalizedStrings.InstallDialog_PackageSelection
                : OfflineFeedModel.PossibleFeedConnectionSources == FeedConnectionSources.HostProxy
                    ? LocalizedStrings.InstallDialog_AllowProxyPrompt
                    : LocalizedStrings.InstallDialog_UseLocalPackages;
        }

        /// <summary>
        /// When the user clicks the "OK" button. Launches the web server and finishes or shows an error.
        /// </summary>
        protected override async Task OnNextAsync()
        {
            // Direct target access needs no port or web server, so port validation and the
            // progress message are skipped for it.
            if (SelectedInstallOption != FeedConnectionSources.TargetConnection)
            {
                var selectedPortString = SelectedInstallOption == FeedConnectionSources.HostRepository ? LocalOptionSelectedPort : ProxyOptionSelectedPort;
                // An unparsable or out-of-range port stops here with an inline error, and the user
                // stays on this page.
                if (!OfflineFeedModel.TrySetPort(selectedPortString))
                {
                    SetPortErrorMessage(SelectedInstallOption, LocalizedStrings.InstallDialog_PortOutOfRangeWarning);
                    return;
                }

                PageNavigator.ShowProgress(LocalizedStrings.InstallDialog_StartingWebServer, false);
            }

            try
            {
                var success = await OfflineFeedModel.EnsureFeedsConnectedAsync(SelectedInstallOption, true);

                var nextPage = success
                    ? GetNextPage()
                    : new InvalidFeedsPageViewModel(PageNavigator, OfflineFeedModel.InaccessibleFeedUris, SoftwareManagementModel.AccessInformation);

                await nextPage.InitializeAsync();
            }
            catch (SystemConfigurationException exception)
            {
                // Considered an unexpected error but might be recoverable. 
                await ShowFeedConfigurationErrorMessageAsync(exception);
                // Hosting is stopped before the page is shown again, so a retry starts from a
                // state with no feeds hosted.
                await OfflineFeedModel.StopHostingFeedsAsync();
                PageNavigator.SetActiveViewModel(this);
            }
            catch (FeedHostException exception)
            {
                // These can occur in completely expected circumstances, like port being in use or no firewall privileges.
                await ShowFeedHostExceptionErrorMessageAsync(SelectedInstallOption, exception);
                // Same cleanup as above: stop hosting, then return to this page so the user can
                // pick another port or option.
                await OfflineFeedModel.StopHostingFeedsAsync();
                PageNavigator.SetActiveViewModel(this);
            }
        }

        private Task ShowFeedConfigurationErrorMessageAsync(SystemConfigurationException exception)
        {
            var exceptionDetails = FormatSystemConfigurationErrorDetails(exception.Message, exception.ErrorCode);
            var fullMessage = LocalizedStrings.InstallDialog_ModifyFeedsFailed + "\n\n" + exceptionDetails;
            return PageNavigator.ShowMessageBoxAsync(fullMessage);
        }

        private Task ShowFeedHostExceptionErrorMessageAsync(FeedConnectionSources connectionSource, FeedHostException e)
        {
            // We can tell them to select a new port in this case so don't show a full message box.
            if (e.ReturnCode == FeedHostReturnCode.PortInUse)
            {
                SetPortErrorMessage(connectionSource, LocalizedStrings.InstallDialog_PortInUseWarning);
                return Task.CompletedTask;
            }

            return PageNavigator.ShowMessageBoxAsync(GetFeedHostErrorMessage(e));
        }

        /// <summary>
        /// Anything other than HostRepository, including TargetConnection, routes the message to
        /// the proxy port field.
        /// </summary>
        private void SetPortErrorMessage(FeedConnectionSources connectionSource, string message)
        {
            if (connectionSource == FeedConnectionSources.HostRepository)
            {
                LocalOptionSelectedPortErrorMessage = message;
            }
            else
            {
                ProxyOptionSelectedPortErrorMessage = message;
            }
        }

        private string GetFeedHostErrorMessage(FeedHostException exception)
        {
            switch (exception.ReturnCode)
            {
                case FeedHostReturnCode.WebServerAlreadyRunning:
                    return LocalizedStrings.InstallDialog_FeedHostError_WebServerAlreadyRunning;

                case FeedHostReturnCode.InvalidFeedUriFormat:
                    return LocalizedStrings.InstallDialog_FeedHostError_InvalidFeedUriFormat;

                case FeedHostReturnCode.PortInUse:
                    return LocalizedStrings.InstallDialog_FeedHostError_PortInUse;

                case FeedHostReturnCode.PortBlocked:
                    return LocalizedStrings.InstallDialog_FeedHostError_PortBlocked;

                case FeedHostReturnCode.RequiresAdministrator:
                    return LocalizedStrings.InstallDialog_FeedHostError_RequiresAdministrator;

                case FeedHostReturnCode.UnableToAllowPortInFirewall:
                    return LocalizedStrings.InstallDialog_FeedHostError_UnableToAllowPortInFirewall;

                case FeedHostReturnCode.UnableToFindUnusedPort:
                    return LocalizedStrings.InstallDialog_FeedHostError_UnableToFindUnusedPort;

                default:
                    // Unmapped codes show the raw return code so the message still carries
                    // something identifiable.
                    return string.Format(CultureInfo.CurrentCulture, LocalizedStrings.InstallDialog_FeedHostError_MiscError, exception.ReturnCode);
            }
        }

        private static string FormatSystemConfigurationErrorDetails(string details, ErrorCode errorCode)
        {
            // Falls back to the numeric error code when the exception has no message text.
            return string.IsNullOrEmpty(details)
                ? string.Format(CultureInfo.CurrentCulture, LocalizedStrings.ErrorCode, (int)errorCode)
                : details;
        }

        private string FormatDescriptionWithHostname(string template)
        {
            return string.Format(CultureInfo.CurrentCulture, template, SoftwareManagementModel.Hostname);
        }
    }
}
