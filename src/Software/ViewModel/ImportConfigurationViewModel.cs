using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.DataValues;
using NationalInstruments.ImportHardwareConfiguration;
using NationalInstruments.ImportHardwareConfiguration.ViewModel;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.Hardware;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Dialog view model that imports a hardware configuration file into the system controller's
    /// target. The file path is remembered in LastConfigurationFilePath so the next dialog opens at
    /// the same file.
    /// </summary>
    internal class ImportConfigurationViewModel : SystemFileOperationViewModelBase, IRemoteSystemDialogStateProvider
    {
        public ImportConfigurationViewModel(IRemoteSystemAccessInformation accessInformation, ExportImportConfigurationDialogOptions dialogOptions)
            : this(dialogOptions)
        {
            _accessInformation = accessInformation;
        }

        /// <summary>
        /// The default name to show in the file save box (not including extension)
        /// </summary>
        public const string DefaultFileName = "ConfigData";

        /// <summary>
        /// The default file extension that we will save as.
        /// </summary>
        public const string DefaultFileExtension = ".nihwcfg";

        private readonly IRemoteSystemAccessInformation _accessInformation;
        private string _exceptionMessage;
        private string _systemName;

        /// <summary>
        /// A default set of names for the available systems to save from if no other information is available.
        /// </summary>
        public ObservableCollection<string> SystemOptions { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Passes true to the base along with the last used path. The public constructor chains
        /// here, so DialogOptions is set before _accessInformation.
        /// </summary>
        internal ImportConfigurationViewModel(ExportImportConfigurationDialogOptions dialogOptions)
            : base(NIPath.FromCurrentPlatformPath(LastConfigurationFilePath), true)
        {
            DialogOptions = dialogOptions;
        }

        /// <inheritdoc/>
        public RemoteSystemDialogTypes DialogType => RemoteSystemDialogTypes.ImportConfiguration;

        /// <summary>
        /// Name of the target system.
        /// </summary>
        public string SystemName
        {
            get { return _systemName; }
            set { SetPropertyValue(ref _systemName, value); }
        }

        /// <summary>
        /// Message to show when the import fails.
        /// </summary>
        public string ExceptionMessage
        {
            get { return _exceptionMessage; }
            private set { SetPropertyValue(ref _exceptionMessage, value); }
        }

        /// <summary>
        /// Throws if the instance was built through the internal constructor, because
        /// _accessInformation is then null.
        /// </summary>
        public RemoteSystemAccessIdentifier SystemIdentifier => _accessInformation.Identifier;

        /// <summary>
        /// Configure the viewmodel based on what is passed in or other discovered information.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Falls back to "localhost" when the dialog options carry no system or the system has
            // no hostname.
            SystemName = DialogOptions.System?.Hostname ?? "localhost";

            // Clears the list first so that calling this again leaves exactly one entry, the
            // current SystemName.
            SystemOptions.Clear();
            SystemOptions.Add(SystemName);
        }

        /// <inheritdoc/>
        public override string DialogTitle => LocalizedStrings.ImportConfigurationDialog_Title;

        /// <inheritdoc/>
        public override string FileSelectorCaption => LocalizedStrings.ImportConfigurationDialog_SelectFile;

        /// <inheritdoc/>
        public override string WaitingForUserInputMessage => LocalizedStrings.Gathering_requirements;

        /// <inheritdoc/>
        public override string OperationProgressMessage => LocalizedStrings.ImportConfigurationDialog_CreatingConfigurationFile;

        /// <inheritdoc/>
        public override string OperationFailedMessage => LocalizedStrings.ImportConfigurationDialog_FailedToCreateConfigurationFile;

        /// <inheritdoc/>
        public override string BeginOperationButtonText => LocalizedStrings.ImportConfigurationDialog_CreateExport;

        /// <inheritdoc/>
        public override string DialogFooterText
        {
            get
            {
                // The footer warning appears only when OSType still has its default value.
                // Otherwise the footer is an empty string.
                return OSInformation.OSType == default(OSType) ? LocalizedStrings.ExportConfigurationDialog_LegacyFormatsNotSupported : string.Empty;
            }
        }

        /// <inheritdoc/>
        public override FileDialogFilter FileDialogFilter => new FileDialogFilter(LocalizedStrings.ConfigurationFiles, new[] { "*.nihwcfg" });

        /// <inheritdoc/>
        public override async Task PerformSystemOperationAsync()
        {
            DialogState = MultistageDialogState.ShowingOperationProgress;

            // Get the system controller system model content.
            ISystemModelContent controller = DialogOptions.Facade.RootTree.SelfAndDescendantContent.First(c => c.CheckValueIsTrue(DiscoverySymbols.IsSystemController));

            // Prefers the first TargetKind under the controller and uses the controller itself
            // when there is none.
            ISystemModelContent target = controller.SelfAndDescendantContent.OfKind<TargetKind>().FirstOrDefault() ?? controller;

            // Create the import options from the dialog
            ICompositionHost host = target.Curator.Host;

            ICatalog catalog = host.GetSharedExportedValue<ICatalog>();

            IReadOnlyLocalHardwareManager hardwareManager = host.GetSharedExportedValue<IReadOnlyLocalHardwareManager>();

            HardwareIdentifierToCatalogItemMap hardwareIdentifierToCatalogItemMap = host.GetSharedExportedValue<HardwareIdentifierToCatalogItemMap>();

            // Saves the path before the import runs, so it is remembered even if the import later
            // fails.
            LastConfigurationFilePath = FilePath.ToCurrentPlatformPath();

            ImportHardwareConfigurationOptions dlgOptions = new ImportHardwareConfigurationOptions
            {
                ExitBehavior = ExitMode.LeaveOpen,
                ImportBehavior = ImportMode.SyncHwToProject,
                ImportFilePath = FilePath.ToCurrentPlatformPath(),
                InteractionBehavior = ConflictResolutionInteractionMode.UserInteraction,
                RetryOnFailure = false,
                RefreshHardwareAction = () => hardwareManager.RefreshAllAsync(false),
                CanSimulatePropertyBagPredicate = bag => CanSimulatePropertyBag(bag, catalog, hardwareIdentifierToCatalogItemMap),
                NonHardwareTypeNameLookup = guid => NonProjectHardwareItemInfo.GetDisplayName(guid),
            };
            // The logger is created with false, and RetryOnFailure is also false, so a failed
            // import is not retried here.
            ImportLogger logger = new ImportLogger(false);

            // The backend lookup in PerformImportAsync uses the controller's persistent id, not
            // the chosen target's.
            string systemUniqueName = DiscoveryUtilities.GetPersistentSystemIdForContent(controller);

            // A failed import sets the error text and the Failed state, so the dialog shows the
            // error and can be closed.
            try
            {
                await PerformImportAsync(dlgOptions, logger, target, systemUniqueName);
            }
            catch (Exception ex) when (ExceptionHelper.ShouldExceptionBeCaught(ex))
            {
                ExceptionMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, LocalizedStrings.SystemFileOperationDialog_ErrorMessage, ex.Message);
                DialogState = MultistageDialogState.Failed;
                return;
            }

            // The operation succeeded. Set the dialog state to "Succeeded" so that the finish button will be shown.
            DialogState = MultistageDialogState.Succeeded;
        }

        /// <summary>
        /// Options passed into the dialog.
        /// </summary>
        protected ExportImportConfigurationDialogOptions DialogOptions { get; }

        /// <summary>
        /// Shows the import dialog.
        /// </summary>
        protected virtual Task PerformImportAsync(
            ImportHardwareConfigurationOptions importOptions,
            ImportLogger importLogger,
            ISystemModelContent target,
            string systemUniqueName)
        {
            ICompositionHost host = target.Curator.Host;
            // First() throws when discovery returns no HardwareManager backend for this system id.
            HardwareManager backEnd =
                DiscoveryManagerExtensions.QueryBackEndService<HardwareManager>(host.GetSharedExportedValue<IDiscoveryManager>(), systemUniqueName).First();

            // isLVRT is passed as true only when the platform type is EmbeddedOrSelf.
            bool isCrio = DiscoveryUtilities.GetPlatformType(host, systemUniqueName) == PlatformSupportType.EmbeddedOrSelf;
            ImportDialogViewModel vm = new ImportDialogViewModel(
                importOptions,
                importLogger,
                host,
                backEnd,
                isLVRT: isCrio);

            ImportDialog dlg = new ImportDialog(vm);
            // Starts validation before ShowModal blocks, so the work runs while the dialog is
            // open. The returned task may still be pending after the dialog closes.
            Task importTask = vm.PerformInitialValidationOrImportAsync();
            dlg.ShowModal();
            return importTask;
        }

        /// <summary>
        /// Checks whether a given hardware identifier can be simulated.
        /// </summary>
        /// <param name="bag">The property bag to check.</param>
        /// <param name="catalog">The hardware catalog to use for checking whether the identifier is simulateable.</param>
        /// <param name="itemMap">The HardwareIdentifierToCatalogItemMap.</param>
        private static bool CanSimulatePropertyBag(
            IReadOnlyPropertyBag bag,
            [AllowNull] ICatalog catalog,
            [AllowNull] HardwareIdentifierToCatalogItemMap itemMap)
        {
            // We do not support simulation on Pharlap because there is no corresponding 'Simulated Hardware' software which is required for simulated creation.
            if (OSInformation.OSType == OSType.RtIntime32)
            {
                return false;
            }

            // A null bag or an unresolvable identifier both mean the item cannot be simulated.
            SystemModel.HardwareIdentifier identifier = bag?.GetHardwareIdentifier();
            if (identifier is null)
            {
                return false;
            }

            XName modelIdentifier;
            // itemMap and catalog are marked AllowNull but are dereferenced here without a check,
            // so they must be non-null once this point is reached.
            if (!itemMap.TryGetCatalogItemName(identifier, out modelIdentifier))
            {
                return false;
            }

            CatalogMetadata metadata = catalog.GetMetadata(modelIdentifier);

            SimulatedCreationSupportService kind = metadata.Kind?.QueryService<SimulatedCreationSupportService>().FirstOrDefault();
            if (kind is null)
            {
                return false;
            }

            // Both conditions must hold: the kind supports creating this model, and the catalog
            // entry is Accessible.
            return kind.SupportsCreate(modelIdentifier) && metadata.AccessModifier == CatalogAccessModifier.Accessible;
        }
    }
}
