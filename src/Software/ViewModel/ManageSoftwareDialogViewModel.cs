using System;
using System.Globalization;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// State behind the Manage Software wizard: it opens the session and the software model, shows
    /// the pages as they ask, and outlives the windows shown over it, so a hidden wizard resumes
    /// where it was.
    /// </summary>
    internal class ManageSoftwareDialogViewModel : DisposableNotifyPropertyChangedBase, IRemoteSystemDialogStateProvider, IPageNavigator
    {
        private readonly IRemoteSystemAccessInformation _accessInformation;
        private readonly IApplicationIntegration _applicationIntegration;
        private readonly ISystemConfigurationSessionFactory _sessionFactory;
        private readonly ISessionCreationInteractionStrategy _sessionStrategy;
        private readonly IRegistry _registry;
        private readonly IHelpTopicProvider _helpTopicProvider;
        private MultistageDialogState _state = MultistageDialogState.NotStarted;
        private IPageViewModel _activePage;
        private bool _isShowingProgress;
        private string _progressMessage;
        private string _progressDescription;
        private bool _canHideDialog;
        private int _percentComplete;

        public ManageSoftwareDialogViewModel(
            IRemoteSystemAccessInformation accessInformation,
            IApplicationIntegration applicationIntegration,
            ISystemConfigurationSessionFactory sessionFactory,
            ISessionCreationInteractionStrategy sessionStrategy,
            IRegistry registry,
            IHelpTopicProvider helpTopicProvider)
        {
            _accessInformation = accessInformation;
            _applicationIntegration = applicationIntegration;
            _sessionFactory = sessionFactory;
            _sessionStrategy = sessionStrategy;
            _registry = registry;
            _helpTopicProvider = helpTopicProvider;
            HideCommand = new SoftwareDialogCommand(() => RequestClose(false), LocalizedStrings.Dialog_HideButton);
        }

        /// <summary>
        /// Raised when the wizard asks its window to close.
        /// </summary>
        public event EventHandler CloseRequested;

        public virtual string Title => LocalizedStrings.InstallDialogTitle;

        public SoftwareManagementModel SoftwareManagementModel { get; private set; }

        /// <summary>
        /// The page shown while no progress is shown.
        /// </summary>
        public IPageViewModel ActivePage
        {
            get => _activePage;
            private set => SetPropertyValue(ref _activePage, value);
        }

        public bool IsShowingProgress
        {
            get => _isShowingProgress;
            private set => SetPropertyValue(ref _isShowingProgress, value);
        }

        public string ProgressMessage
        {
            get => _progressMessage;
            private set => SetPropertyValue(ref _progressMessage, value);
        }

        public string ProgressDescription
        {
            get => _progressDescription;
            private set => SetPropertyValue(ref _progressDescription, value);
        }

        /// <summary>
        /// Whether the window may be hidden while the progress shows.
        /// </summary>
        public bool CanHideDialog
        {
            get => _canHideDialog;
            private set => SetPropertyValue(ref _canHideDialog, value);
        }

        /// <summary>
        /// The progress in percent; 0 while the progress is not measured.
        /// </summary>
        public int PercentComplete
        {
            get => _percentComplete;
            private set => SetPropertyValue(ref _percentComplete, value);
        }

        /// <summary>
        /// Hides the window while a progress that allows it shows.
        /// </summary>
        public SoftwareDialogCommand HideCommand { get; }

        public MultistageDialogOperation Operation => new MultistageDialogOperation(_state);

        public virtual RemoteSystemDialogTypes DialogType => RemoteSystemDialogTypes.ManageSoftware;

        public RemoteSystemAccessIdentifier SystemIdentifier => _accessInformation.Identifier;

        public string SystemName => SoftwareManagementModel?.Hostname ?? string.Empty;

        /// <summary>
        /// Opens the session and the software model, then starts the first page without waiting for
        /// it, so the window shows its progress.
        /// </summary>
        public async Task InitializeAsync()
        {
            var session = await _sessionStrategy.CreateWithProgressAsync(_accessInformation, _sessionFactory);
            SoftwareManagementModel = SoftwareManagementModel.ForSystem(_accessInformation, session, _registry, _applicationIntegration, CreateFirmwareModel(session));
            ShowProgress(string.Format(CultureInfo.CurrentCulture, LocalizedStrings.InstallDialog_DetailedLoadingMessageFormat, SystemName));
            StartAsync().IgnoreAwait(nameof(InitializeAsync));
        }

        private async Task StartAsync()
        {
            try
            {
                await SoftwareManagementModel.InitializeAsync();
                await CreateFirstPage().InitializeAsync();
            }
            catch (SystemConfigurationException ex)
            {
                await new SoftwareQueryErrorPageViewModel(this, ex).InitializeAsync();
            }
        }

        /// <summary>
        /// The Manage Software wizard starts at the programming environment when the current one is
        /// not allowed, otherwise at the feeds.
        /// </summary>
        protected virtual BasePageViewModel CreateFirstPage()
        {
            if (SoftwareManagementModel.IsProgrammingEnvironmentSetAndDisallowed)
            {
                return new EnvironmentSelectionPageViewModel(this, SoftwareManagementModel, LocalizedStrings.InstallDialog_EnvironmentWarning, SoftwareDialogPage.Progress);
            }

            return new OfflineFeedPromptPageViewModel(this, SoftwareManagementModel);
        }

        /// <summary>
        /// Only the firmware wizard updates firmware.
        /// </summary>
        protected virtual IFirmwareUpdateModel CreateFirmwareModel(ISystemConfigurationSession session) => null;

        public virtual void SetActiveViewModel(IPageViewModel pageViewModel)
        {
            // A page that changes its own Page value is set again; clearing first makes the window
            // choose the template anew.
            ActivePage = null;
            ActivePage = pageViewModel;
            IsShowingProgress = false;
            CanHideDialog = false;
            switch (pageViewModel.DialogStateIfHidden)
            {
                case MultistageDialogState.RunningOperation:
                    _state = MultistageDialogState.InProgress;
                    break;
                case MultistageDialogState.Success:
                    _state = MultistageDialogState.Succeeded;
                    break;
                case MultistageDialogState.Error:
                    _state = MultistageDialogState.Failed;
                    break;
                default:
                    // A page waiting for the user; a wizard hidden while it ran is shown again here.
                    _state = pageViewModel.DialogStateIfHidden;
                    break;
            }
        }

        public void ShowProgress(string message, bool canHideDialog = false)
        {
            ShowProgress(message, string.Empty, canHideDialog);
        }

        public void ShowProgress(string message, string operationDescription, bool canHideDialog = false, int percentComplete = 0, bool showAnimatedEllipsis = false)
        {
            ProgressMessage = message;
            ProgressDescription = operationDescription;
            CanHideDialog = canHideDialog;
            PercentComplete = percentComplete;
            IsShowingProgress = true;
            // Only an operation that may be hidden counts as running; the launcher keeps a closed
            // wizard that runs as hidden. A progress that may not be hidden keeps the window open.
            if (canHideDialog)
            {
                _state = MultistageDialogState.InProgress;
            }
        }

        public void RequestClose(bool succeeded)
        {
            RequestCloseAsync(succeeded).IgnoreAwait(nameof(RequestClose));
        }

        private async Task RequestCloseAsync(bool succeeded)
        {
            var state = succeeded ? MultistageDialogState.Succeeded : _state;

            // Feeds served from this computer are stopped when the wizard closes, unless it is only
            // hidden while its operation runs.
            if (state != MultistageDialogState.InProgress && SoftwareManagementModel?.NeedsCleanup == true)
            {
                ShowProgress(LocalizedStrings.PackageSelectionPage_ClosingMessage);
                await SoftwareManagementModel.CleanupAsync();
            }

            _state = state;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        public Task ShowMessageBoxAsync(string message)
        {
            NIMessageBox.Show(message, Title);
            return Task.CompletedTask;
        }

        public void DisplayHelpTopic(string topic)
        {
            _helpTopicProvider.DisplayHelpTopic(topic);
        }

        protected override void DisposeManagedResources()
        {
            SoftwareManagementModel?.Dispose();
            base.DisposeManagedResources();
        }
    }
}
