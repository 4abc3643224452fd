using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.DataValues;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Dialog view model that exports the hardware configuration of the system controller's
    /// target to a file. The file path is remembered in LastConfigurationFilePath, so the import
    /// dialog opens at the file last exported.
    /// </summary>
    internal class ExportConfigurationViewModel : SystemFileOperationViewModelBase, IRemoteSystemDialogStateProvider
    {
        private readonly IRemoteSystemAccessInformation _accessInformation;
        private string _exceptionMessage;
        private string _systemName;

        public ExportConfigurationViewModel(IRemoteSystemAccessInformation accessInformation, ExportImportConfigurationDialogOptions dialogOptions)
            : base(GenerateDefaultFilePath(ImportConfigurationViewModel.DefaultFileName, ImportConfigurationViewModel.DefaultFileExtension), false)
        {
            _accessInformation = accessInformation;
            DialogOptions = dialogOptions;
        }

        /// <summary>
        /// A default set of names for the available systems to save from if no other information is available.
        /// </summary>
        public ObservableCollection<string> SystemOptions { get; } = new ObservableCollection<string>();

        /// <inheritdoc/>
        public RemoteSystemDialogTypes DialogType => RemoteSystemDialogTypes.ExportConfiguration;

        /// <summary>
        /// Name of the target system.
        /// </summary>
        public string SystemName
        {
            get { return _systemName; }
            set { SetPropertyValue(ref _systemName, value); }
        }

        /// <summary>
        /// Message to show when the export fails.
        /// </summary>
        public string ExceptionMessage
        {
            get { return _exceptionMessage; }
            private set { SetPropertyValue(ref _exceptionMessage, value); }
        }

        /// <inheritdoc/>
        public RemoteSystemAccessIdentifier SystemIdentifier => _accessInformation.Identifier;

        /// <summary>
        /// Configure the viewmodel based on what is passed in or other discovered information.
        /// </summary>
        public Task InitializeAsync()
        {
            SystemName = DialogOptions.System?.Hostname ?? "localhost";
            SystemOptions.Clear();
            SystemOptions.Add(SystemName);
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override string DialogTitle => LocalizedStrings.ExportConfigurationDialog_Title;

        /// <inheritdoc/>
        public override string FileSelectorCaption => LocalizedStrings.ExportConfigurationDialog_SelectFile;

        /// <inheritdoc/>
        public override string WaitingForUserInputMessage => LocalizedStrings.Gathering_requirements;

        /// <inheritdoc/>
        public override string OperationProgressMessage => LocalizedStrings.ExportConfigurationDialog_CreatingConfigurationFile;

        /// <inheritdoc/>
        public override string OperationFailedMessage => LocalizedStrings.ExportConfigurationDialog_FailedToCreateConfigurationFile;

        /// <inheritdoc/>
        public override string BeginOperationButtonText => LocalizedStrings.ExportConfigurationDialog_CreateExport;

        /// <inheritdoc/>
        public override FileDialogFilter FileDialogFilter => new FileDialogFilter(LocalizedStrings.ConfigurationFiles, new[] { "*" + ImportConfigurationViewModel.DefaultFileExtension });

        /// <summary>
        /// Options passed into the dialog.
        /// </summary>
        protected ExportImportConfigurationDialogOptions DialogOptions { get; }

        /// <inheritdoc/>
        public override async Task PerformSystemOperationAsync()
        {
            DialogState = MultistageDialogState.ShowingOperationProgress;
            try
            {
                // The configuration is that of the system controller's system, as for the import.
                ISystemModelContent controller = DialogOptions.Facade.RootTree.SelfAndDescendantContent.First(c => c.CheckValueIsTrue(DiscoverySymbols.IsSystemController));
                ICompositionHost host = controller.Curator.Host;
                string systemUniqueName = DiscoveryUtilities.GetPersistentSystemIdForContent(controller);
                HardwareManager backEnd =
                    DiscoveryManagerExtensions.QueryBackEndService<HardwareManager>(host.GetSharedExportedValue<IDiscoveryManager>(), systemUniqueName).First();

                LastConfigurationFilePath = FilePath.ToCurrentPlatformPath();
                await backEnd.ExportConfigurationAsync(FilePath.ToCurrentPlatformPath());
                DialogState = MultistageDialogState.Succeeded;
            }
            catch (Exception ex) when (ExceptionHelper.ShouldExceptionBeCaught(ex))
            {
                ExceptionMessage = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.SystemFileOperationDialog_ErrorMessage, ex.Message);
                DialogState = MultistageDialogState.Failed;
            }
        }
    }
}
