namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Globalization;
    using System.Windows;
    using NationalInstruments.DataValues;
    using NationalInstruments.SystemConfiguration;
    using NationalInstruments.Core;
    using Restricted.Remote.Resources;
    using Controls;
    using NationalInstruments.SystemManagement;
    using NationalInstruments.ContextualHelp;
    using NationalInstruments.Core.IO;
    using NationalInstruments.Controls.Shell;
    using NationalInstruments.Remote.SystemManagement.Software.Model;
    using NationalInstruments.SystemDiagram.Design;
    using NationalInstruments.Shell;
    using NationalInstruments.UsageDataLogging;

    /// <summary>
    /// A view model used to create a new technical report
    /// </summary>
    internal class TechnicalReportViewModel : SystemFileOperationViewModelBase, IRemoteSystemDialogStateProvider
    {
        #region Constants
        /// <summary>
        /// Default report file name
        /// </summary>
        public const string DefaultFileName = "TechnicalReport";

        /// <summary>
        /// Default report file extension
        /// </summary>
        public const string DefaultFileExtension = ".zip";

        #region Command Constants

        /// <summary>
        /// Website The Learn More link targets
        /// </summary>
        public const string LearnMoreUrl = "https://docs.vendor.example/hardwareconfigurationutility/page/tech-support-report.html";
        #endregion

        #region CEIP constants

        /// <summary>
        /// Usage event name for a confirmed report creation; it is the action name passed to the
        /// logged user-action metadata.
        /// </summary>
        private const string CreateTechnicalSupportReportCeipName = "CreateTechnicalSupportReport:Ok";

        #endregion
        #endregion

        private readonly ISystemConfigurationSessionFactory _sessionFactory;
        private readonly IRemoteSystemAccessInformation _accessInformation;
        private readonly IApplicationIntegration _applicationIntegration;
        private readonly ISessionCreationInteractionStrategy _sessionStrategy;
        /// <summary>
        /// Captured once at construction so the usage log can tell whether the user moved the
        /// report away from the default directory.
        /// </summary>
        private readonly NIPath _defaultFilePath;
        private SessionManagementModel _sessionManagementModel;
        private string _exceptionMessage;
        private string _systemName;

        /// <summary>
        /// Constructor
        /// </summary>
        public TechnicalReportViewModel(IRemoteSystemAccessInformation accessInformation, IApplicationIntegration applicationIntegration, ISystemConfigurationSessionFactory sessionFactory, ISessionCreationInteractionStrategy sessionStrategy) : this()
        {
            _accessInformation = accessInformation;
            _applicationIntegration = applicationIntegration;
            _sessionFactory = sessionFactory;
            _sessionStrategy = sessionStrategy;
        }

        /// <summary>
        /// Internal constructor used by tests
        /// </summary>
        internal TechnicalReportViewModel(SessionManagementModel sessionManagementModel)
            : this()
        {
            // Goes through the property setter so SystemName and SystemOptions are filled from the
            // model's host name as well.
            SessionManagementModel = sessionManagementModel;
        }

        /// <summary>
        /// Internal constructor used by tests
        /// </summary>
        internal TechnicalReportViewModel()
            : this(new SystemFileOperationEnvironmentStrategy())
        {
            // Shared static command; every instance exposes the same Learn More link.
            LinkCommand = _learnMore;
        }

        /// <summary>
        /// Available system options
        /// </summary>
        public ObservableCollection<string> SystemOptions { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Constructor that takes an environment strategy so that tests can provide a fake file system.
        /// </summary>
        internal TechnicalReportViewModel(SystemFileOperationEnvironmentStrategy environmentStrategy)
            : base(GenerateDefaultFilePath(DefaultFileName, DefaultFileExtension, environmentStrategy), false)
        {
            // FilePath holds the generated default here, before the user can change it.
            _defaultFilePath = FilePath;
            // A new dialog starts by waiting for user input; PerformSystemOperationAsync moves it
            // on to ShowingOperationProgress and then to Succeeded or Failed.
            DialogState = MultistageDialogState.WaitingForUserInput;
        }

        /// <summary>
        /// Model for sharing connection and combobox index with mDNS lookup dialog
        /// </summary>
        public SessionManagementModel SessionManagementModel
        {
            get
            {
                return _sessionManagementModel;
            }

            private set
            {
                // The setter dereferences the new model, so a null value throws here.
                // SystemOptions is rebuilt to hold only this host.
                _sessionManagementModel = value;
                SystemName = _sessionManagementModel.Hostname;
                SystemOptions.Clear();
                SystemOptions.Add(SystemName);
            }
        }

        /// <inheritdoc />
        public RemoteSystemDialogTypes DialogType
        {
            get { return RemoteSystemDialogTypes.TechnicalReport; }
        }

        /// <summary>
        /// system name
        /// </summary>
        public string SystemName
        {
            get
            {
                return _systemName;
            }
            set
            {
                SetPropertyValue(ref _systemName, value);
            }
        }

        /// <summary>
        /// Gets a human-readable message for a SystemConfigurationException encountered while creating a technical report.
        /// </summary>
        public string ExceptionMessage
        {
            get
            {
                return _exceptionMessage;
            }

            private set
            {
                SetPropertyValue(ref _exceptionMessage, value);
            }
        }

        /// <summary>
        /// Boolean value indicated whether Technical Report should be shown after being created
        /// </summary>
        public bool ShowReportOnCompletion => UserCheckBoxOption;

        /// <summary>
        /// Gets the system identifier to be populated in `LaunchContext`
        /// </summary>
        public RemoteSystemAccessIdentifier SystemIdentifier => _accessInformation.Identifier;

        /// <summary>
        /// Disposed managed resources
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // The view model owns the session model and disposes it with itself; null-safe because
            // the test-only constructors never set it.
            SessionManagementModel?.Dispose();
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Initialize the Session.
        /// </summary>
        public async Task InitializeAsync()
        {
            // The session must exist before SessionManagementModel is built;
            // PerformSystemOperationAsync relies on SessionManagementModel.Session, so
            // InitializeAsync has to complete first.
            var session = await _sessionStrategy.CreateWithProgressAsync(_accessInformation, _sessionFactory);
            SessionManagementModel = new SessionManagementModel(session, _applicationIntegration, _accessInformation);
        }

        #region SystemFileOperationViewModelBase

        /// <inheritdoc />
        public override string DialogTitle
        {
            get { return LocalizedStrings.TechnicalReportDialog_Title; }
        }

        /// <inheritdoc />
        public override string FileSelectorCaption
        {
            get { return LocalizedStrings.TechnicalReportDialog_ReportFile; }
        }

        /// <inheritdoc />
        public override string WaitingForUserInputMessage
        {
            get { return LocalizedStrings.Gathering_requirements; }
        }

        /// <inheritdoc />
        public override string OperationProgressMessage
        {
            get { return LocalizedStrings.TechnicalReportDialog_CreatingTechnicalSupportReport; }
        }

        /// <inheritdoc />
        public override string OperationFailedMessage
        {
            get { return LocalizedStrings.TechnicalReportDialog_FailedToCreateTechnicalSupportReport; }
        }

        /// <inheritdoc />
        public override string BeginOperationButtonText
        {
            get { return LocalizedStrings.TechnicalReportDialog_CreateReport; }
        }

        /// <inheritdoc />
        public override Visibility UserCheckBoxOptionVisibility
        {
            get { return Visibility.Visible; }
        }

        /// <inheritdoc />
        public override string UserCheckBoxOptionCaption
        {
            get { return LocalizedStrings.TechnicalReportDialog_ShowReport; }
        }

        /// <inheritdoc />
        public override FileDialogFilter FileDialogFilter =>
            new FileDialogFilter(LocalizedStrings.TechnicalReportFiles, "*.zip");

        /// <summary>
        /// Creates a System Report for the remote system and saves it to the specified file path.
        /// </summary>
        /// <returns>A task that contains the asynchronous operation and can be awaited.</returns>
        public override async Task PerformSystemOperationAsync()
        {
            DialogState = MultistageDialogState.ShowingOperationProgress;
            try
            {
                var filePath = FilePath.ToCurrentPlatformPath();
                // The extension picks the format: ".htm" or ".html" gives BasicHtml, and anything
                // else, including ".zip" or no extension, gives Zip. The check is case-sensitive,
                // so "Report.HTML" produces a zip.
                var reportType = filePath.EndsWith(".htm") || filePath.EndsWith(".html") ? ReportType.BasicHtml : ReportType.Zip;

                // Logged before generation starts, so the usage event is recorded even when
                // generation then fails.
                LogCeipData(reportType);

                // By SECD, the SystemLocked flag will always be true because we want to collect the driver-generated system
                // report while the system is locked.
                await SessionManagementModel.Session.GenerateSystemReportAsync(reportType, filePath, true);

                // Only reached when generation completes; OnDialogClosed opens the folder only in
                // this state.
                DialogState = MultistageDialogState.Succeeded;
            }
            catch (SystemConfigurationException ex)
            {
                // Only SystemConfigurationException is turned into a Failed state with a message;
                // any other exception leaves the dialog in ShowingOperationProgress and propagates
                // to the caller.
                ExceptionMessage = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.SystemFileOperationDialog_ErrorMessage, ex.Message);
                DialogState = MultistageDialogState.Failed;
            }
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override void OnDialogClosed()
        {
            // The folder opens only after a successful run with the show-report box checked; a
            // failed or cancelled run opens nothing.
            if (Operation.State == MultistageDialogState.Succeeded && ShowReportOnCompletion)
            {
                TryOpenNativeFileManager(FilePath.ToCurrentPlatformPath());
            }
        }

        /// <summary>
        /// Open native file manager at past 'path'
        /// </summary>
        /// <param name="path">File or directory system path</param>
        protected virtual void OpenNativeFileManager(string path)
        {
            // Virtual so that tests can replace the platform call.
            NativePlatformSupport.OpenNativeFileManager(path);
        }

        private void LogCeipData(ReportType reportType)
        {
            // We need to retrieve the current platform strings because the default file path will always be Windows,
            // but the selected file path will be the current platform.
            var defaultPath = LongPath.GetDirectoryName(_defaultFilePath.ToCurrentPlatformPath());
            var selectedPath = LongPath.GetDirectoryName(FilePath.ToCurrentPlatformPath());
            // A plain string comparison, so the same directory written with different casing or a
            // trailing separator counts as custom.
            var customDirectory = !defaultPath.Equals(selectedPath);

            var systemConfigurationToolMetadata =
                UserActionMetadataHelper.Create(CreateTechnicalSupportReportCeipName, Core.CommandSourceType.Exposed, $"{nameof(TechnicalReportViewModel)}:Dialog");
            systemConfigurationToolMetadata.AddCustomMetadata("ReportType", reportType.ToString());
            systemConfigurationToolMetadata.AddCustomMetadata("UsedCustomDirectory", customDirectory);
            systemConfigurationToolMetadata.AddCustomMetadata("ShowReportOnCompletion", ShowReportOnCompletion);
            UserActionUsageEvent.LogUserAction(systemConfigurationToolMetadata);
        }

        private void TryOpenNativeFileManager(string path)
        {
            try
            {
                // A failure to open is reported to the user rather than thrown, since this runs
                // while the dialog is closing.
                OpenNativeFileManager(path);
            }
            catch (Exception ex) when (ExceptionHelper.ShouldExceptionBeCaught(ex))
            {
                ShowFailedToOpenFileExplorerDialog(path);
            }
        }

        private static void ShowFailedToOpenFileExplorerDialog(string filePath)
        {
            string parentDirectory = LongPath.GetDirectoryName(filePath);
            // The message shows the parent directory in native form so the user can browse there
            // by hand.
            parentDirectory = NativePlatformSupport.EnsureNativePath(parentDirectory);

            var messageBoxOptions = new MessageBoxShowOptions
            {
                Caption = LocalizedStrings.TechnicalReportDialog_FailedToOpenTechnicalReportCaption,
                MessageBoxText = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.TechnicalReportDialog_FailedToOpenTechnicalReport, parentDirectory),
                Icon = NIMessageBoxImage.Information,
                Button = NIMessageBoxButton.OK
            };

            new NIMessageBox(messageBoxOptions).Show();
        }

        #endregion

        #region Commands
        /// <summary>
        /// Static, so it is created once for the type and shared across dialog instances.
        /// </summary>
        private static readonly ICommandEx _learnMore = new ShellRelayCommand(ExecuteLearnMoreHelp)
        {
            LabelTitle = LocalizedStrings.LearnMoreLinkText,
            UniqueId = ContextHelpHelper.CreateCommandHelpId(nameof(TechnicalReportViewModel), "LearnMore")
        };

        private static void ExecuteLearnMoreHelp(ICommandParameter parameter, NationalInstruments.Composition.ICompositionHost host, DocumentEditSite site)
        {
            HelpCommonHelpers.LaunchHelpLink(host, LearnMoreUrl);
        }
        #endregion
    }
}
