/*
 * Keeps one dialog presenter per pair of dialog type and remote system identifier, so a hideable
 * dialog (manage software, format disk, firmware update) that ends Cancelled can be reopened later
 * and queried for its state. Each Launch method builds an optional argument aggregator, gets a
 * cached or newly created presenter from GetOrCreatePresenterAsync, and hands it to
 * ShowSoftwareDialog. ShowSoftwareDialog caches the presenter, shows it modally, and then keeps or
 * removes it depending on the result. The ShowHidden, query and cleanup methods all read the same
 * concurrent dictionary, and every removal also disposes the presenter's state provider.
 */
using NationalInstruments.Composition;
using NationalInstruments.Remote.SystemManagement.Software.View;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    /// <summary>
    /// Class for invoking remote system dialogs.
    /// </summary>
    [Export(typeof(IRemoteSystemDialogLauncher))]
    [Export(typeof(IRemoteSystemOperationStateQuery))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class RemoteSystemDialogLauncher : IRemoteSystemDialogLauncher, IRemoteSystemOperationStateQuery
    {
        #region Construct/Destruct

        public RemoteSystemDialogLauncher()
        {
        }

        #endregion

        #region Const

        /// <summary>
        /// Flag set of the types whose presenters stay cached after a Cancelled result and are
        /// reported by TryGetInProgressOperations and CleanupCompletedOperations; SetPassword,
        /// TechnicalReport, ExportConfiguration, ImportConfiguration and ManageFeeds are outside
        /// it, so their presenters leave the cache as soon as their modal returns.
        /// </summary>
        internal const RemoteSystemDialogTypes DialogTypesThatCanBeHidden =
            RemoteSystemDialogTypes.ManageSoftware |
            RemoteSystemDialogTypes.FormatDisk |
            RemoteSystemDialogTypes.FirmwareUpdate;

        #endregion Const

        #region Private Fields

        /// <summary>
        /// Keyed by (dialog type, system identifier), so there is at most one presenter per type
        /// per system and a repeat launch for the same pair reuses it. Being a
        /// ConcurrentDictionary, it can be enumerated while entries are removed, which
        /// CleanupCompletedOperations relies on.
        /// </summary>
        private readonly IDictionary<ValueTuple<RemoteSystemDialogTypes, RemoteSystemAccessIdentifier>, RemoteSystemDialogPresenter> _cache =
            new ConcurrentDictionary<ValueTuple<RemoteSystemDialogTypes, RemoteSystemAccessIdentifier>, RemoteSystemDialogPresenter>();

        #endregion

        #region Public Properties

        /// <summary>
        /// Filled in by composition and used only to resolve the presenter factory, so it must be
        /// set before any Launch method runs.
        /// </summary>
        [Import]
        public ICompositionHost Host { get; set; }

        #endregion
        #region Interface Implementation IRemoteSystemDialogLauncher

        public async Task<MultistageDialogOperation> LaunchManageSoftwareDialogAsync(IRemoteSystemAccessInformation accessInformation, ManageSoftwareDialogOptions options)
        {
            var arguments = new Core.ServiceAggregator();

            // A null options value still produces an empty aggregator, so the factory never
            // receives null from this method.
            if (options != null)
                arguments.AttachService(options);

            // If a ManageSoftware presenter for this system is already cached, it is reused with
            // its existing state and the new arguments go unused.
            var dialogPresenter = await GetOrCreatePresenterAsync<SystemManagement.Software.ViewModel.ManageSoftwareDialogViewModel>(
                RemoteSystemDialogTypes.ManageSoftware,
                accessInformation,
                arguments);

            return ShowSoftwareDialog(dialogPresenter);
        }
        public Task<MultistageDialogOperation> ShowHiddenManageSoftwareDialogAsync(RemoteSystemAccessIdentifier identifier)
        {
            return ShowHiddenDialogCoreAsync(RemoteSystemDialogTypes.ManageSoftware, identifier);
        }
        /// <summary>
        /// A cached presenter is shown again only once its operation has left NotStarted and
        /// InProgress. Otherwise, including when nothing is cached, a fresh InProgress operation is
        /// returned that is tied to no presenter.
        /// </summary>
        private Task<MultistageDialogOperation> ShowHiddenDialogCoreAsync(RemoteSystemDialogTypes dialogType, RemoteSystemAccessIdentifier identifier)
        {
            if (TryGetInProgressDialogPresenter(dialogType, identifier, out var dialogPresenter))
            {
                switch (dialogPresenter.StateProvider.Operation.State)
                {
                    case MultistageDialogState.NotStarted:
                    case MultistageDialogState.InProgress:
                        break;
                    default:
                        // ShowSoftwareDialog runs synchronously, so its result is wrapped in an
                        // already completed task.
                        return Task.FromResult(ShowSoftwareDialog(dialogPresenter));
                }
            }

            return Task.FromResult(new MultistageDialogOperation(MultistageDialogState.InProgress));
        }
        public async Task<MultistageDialogOperation> LaunchFormatDiskDialogAsync(IRemoteSystemAccessInformation accessInformation)
        {
            var dialogPresenter = await GetOrCreatePresenterAsync<SystemManagement.Software.ViewModel.FormatDiskDialogViewModel>(
                RemoteSystemDialogTypes.FormatDisk,
                accessInformation,
                null);

            // The cast holds because every FormatDisk presenter, cached or new, comes from the
            // FormatDiskDialogViewModel factory.
            var viewModel = (SystemManagement.Software.ViewModel.FormatDiskDialogViewModel)dialogPresenter.StateProvider;
            var dialogOperation = ShowSoftwareDialog(dialogPresenter);
            // Read after the modal has closed, so it reflects the choice made during this showing;
            // it is attached to the operation so callers can query it as a service.
            var operationResults = new FormatDialogOperationResults(viewModel.ChangeBaseSystemImageRequested);

            dialogOperation.AttachService(operationResults);

            return dialogOperation;
        }
        public Task<MultistageDialogOperation> ShowHiddenFormatDiskDialogAsync(RemoteSystemAccessIdentifier identifier)
        {
            return ShowHiddenDialogCoreAsync(RemoteSystemDialogTypes.FormatDisk, identifier);
        }
        public async Task<MultistageDialogOperation> LaunchSetPasswordDialogAsync(IRemoteSystemAccessInformation accessInformation, SetPasswordDialogOptions options)
        {
            var arguments = new Core.ServiceAggregator();
            // Options are attached as given, with no null check, unlike the manage-software
            // launch.
            arguments.AttachService(options);

            var dialogPresenter = await GetOrCreatePresenterAsync<SystemManagement.Software.ViewModel.SetPasswordDialogViewModel>(
                RemoteSystemDialogTypes.SetPassword,
                accessInformation,
                arguments);

            return ShowSoftwareDialog(dialogPresenter);
        }

        public async Task<MultistageDialogOperation> LaunchGenerateReportDialogAsync(IRemoteSystemAccessInformation accessInformation)
        {
            // No options are needed for this dialog, so null is passed to the factory.
            var dialogPresenter = await GetOrCreatePresenterAsync<SystemManagement.Software.ViewModel.TechnicalReportViewModel>(
                RemoteSystemDialogTypes.TechnicalReport,
                accessInformation,
                null);

            return ShowSoftwareDialog(dialogPresenter);
        }

        public async Task<MultistageDialogOperation> LaunchExportConfigurationDialogAsync(IRemoteSystemAccessInformation accessInformation, ExportImportConfigurationDialogOptions options)
        {
            var arguments = new Core.ServiceAggregator();
            arguments.AttachService(options);

            var dialogPresenter = await GetOrCreatePresenterAsync<SystemManagement.Software.ViewModel.ExportConfigurationViewModel>(
                RemoteSystemDialogTypes.ExportConfiguration,
                accessInformation,
                arguments);

            return ShowSoftwareDialog(dialogPresenter);
        }

        public async Task<MultistageDialogOperation> LaunchImportConfigurationDialogAsync(IRemoteSystemAccessInformation accessInformation, ExportImportConfigurationDialogOptions options)
        {
            var arguments = new Core.ServiceAggregator();
            arguments.AttachService(options);

            var dialogPresenter = await GetOrCreatePresenterAsync<SystemManagement.Software.ViewModel.ImportConfigurationViewModel>(
                RemoteSystemDialogTypes.ImportConfiguration,
                accessInformation,
                arguments);

            return ShowSoftwareDialog(dialogPresenter);
        }

        public async Task<MultistageDialogOperation> LaunchManageFeedsDialogAsync(IRemoteSystemAccessInformation accessInformation)
        {
            var dialogPresenter = await GetOrCreatePresenterAsync<SystemManagement.Software.ViewModel.ManageFeedsDialogViewModel>(
                RemoteSystemDialogTypes.ManageFeeds,
                accessInformation,
                null);

            return ShowSoftwareDialog(dialogPresenter);
        }

        /// <summary>
        /// Only hideable types whose operation Succeeded or Failed are removed; Cancelled,
        /// NotStarted and InProgress entries stay cached.
        /// </summary>
        public void CleanupCompletedOperations()
        {
            foreach (var (key, dialogPresenter) in _cache)
            {
                var (dialogType, _) = key;
                if (DialogTypesThatCanBeHidden.Includes(dialogType) && IsOperationComplete(dialogPresenter))
                {
                    RemoveInProgressDialogPresenter(dialogPresenter);
                }
            }
        }
        /// <summary>
        /// Removes and disposes the pair's presenter whatever its operation state; it does nothing
        /// if the pair is not cached.
        /// </summary>
        public void CleanupCompletedOperation(RemoteSystemDialogTypes dialogType, RemoteSystemAccessIdentifier identifier)
        {
            if (TryGetInProgressDialogPresenter(dialogType, identifier, out var dialogPresenter))
            {
                RemoveInProgressDialogPresenter(dialogPresenter);
            }
        }
        /// <summary>
        /// dialogTypes is a flag set: ManageSoftware|FirmwareUpdate is true if either pair is
        /// cached. Only the three hideable types are checked, and a cached but finished operation
        /// still counts until it is cleaned up.
        /// </summary>
        public bool IsOperationInProgress(RemoteSystemDialogTypes dialogTypes, RemoteSystemAccessIdentifier identifier)
        {
            return IsManageSoftwareOperationInProgress(dialogTypes, identifier) ||
                IsFormatDiskOperationInProgress(dialogTypes, identifier) ||
                IsFirmwareUpdateOperationInProgress(dialogTypes, identifier);
        }
        private bool IsManageSoftwareOperationInProgress(RemoteSystemDialogTypes dialogTypes, RemoteSystemAccessIdentifier identifier)
        {
            return dialogTypes.Includes(RemoteSystemDialogTypes.ManageSoftware) &&
                _cache.ContainsKey(ValueTuple.Create(RemoteSystemDialogTypes.ManageSoftware, identifier));
        }
        private bool IsFormatDiskOperationInProgress(RemoteSystemDialogTypes dialogTypes, RemoteSystemAccessIdentifier identifier)
        {
            return dialogTypes.Includes(RemoteSystemDialogTypes.FormatDisk) &&
                _cache.ContainsKey(ValueTuple.Create(RemoteSystemDialogTypes.FormatDisk, identifier));
        }

        private bool IsFirmwareUpdateOperationInProgress(RemoteSystemDialogTypes dialogTypes, RemoteSystemAccessIdentifier identifier)
        {
            return dialogTypes.Includes(RemoteSystemDialogTypes.FirmwareUpdate) &&
                _cache.ContainsKey(ValueTuple.Create(RemoteSystemDialogTypes.FirmwareUpdate, identifier));
        }

        /// <summary>
        /// Looks up a single pair; on a miss the out value is null.
        /// </summary>
        public bool TryGetInProgressOperation(RemoteSystemDialogTypes dialogType, RemoteSystemAccessIdentifier identifier, out IRemoteSystemDialogStateProvider stateProvider)
        {
            if (TryGetInProgressDialogPresenter(dialogType, identifier, out var dialogPresenter))
            {
                stateProvider = dialogPresenter.StateProvider;
                return true;
            }

            stateProvider = null;
            return false;
        }
        /// <summary>
        /// Collects only hideable types, because other entries exist only while their modal is
        /// open. When the method returns false, the out value is still a non-null, empty read-only
        /// list.
        /// </summary>
        public bool TryGetInProgressOperations(out IEnumerable<IRemoteSystemDialogStateProvider> stateProviders)
        {
            var providers = new List<IRemoteSystemDialogStateProvider>();
            foreach (var (key, dialogPresenter) in _cache)
            {
                var (dialogType, _) = key;

                if (DialogTypesThatCanBeHidden.Includes(dialogType))
                {
                    providers.Add(dialogPresenter.StateProvider);
                }
            }

            stateProviders = providers.AsReadOnly();
            return providers.Count > 0;
        }

        public async Task<MultistageDialogOperation> LaunchFirmwareUpdateDialogAsync(IRemoteSystemAccessInformation accessInformation, FirmwareCommandContentModel firmwareModel)
        {
            var arguments = new Core.ServiceAggregator();
            arguments.AttachService(firmwareModel);
            var dialogPresenter = await GetOrCreatePresenterAsync<SystemManagement.Software.ViewModel.FirmwareUpdateDialogViewModel>(
                RemoteSystemDialogTypes.FirmwareUpdate,
                accessInformation,
                arguments);
            return ShowSoftwareDialog(dialogPresenter);
        }

        public Task<MultistageDialogOperation> ShowHiddenFirmwareUpdateDialogAsync(RemoteSystemAccessIdentifier identifier)
        {
            return ShowHiddenDialogCoreAsync(RemoteSystemDialogTypes.FirmwareUpdate, identifier);
        }

        /// <summary>
        /// The lookup uses accessInformation.Identifier, while the cache write later in
        /// ShowSoftwareDialog uses StateProvider.SystemIdentifier; the two must match for reuse to
        /// work.
        /// </summary>
        private async Task<RemoteSystemDialogPresenter> GetOrCreatePresenterAsync<T>(RemoteSystemDialogTypes dialogType, IRemoteSystemAccessInformation accessInformation, Core.IQueryService options)
            where T : IRemoteSystemDialogStateProvider
        {
            if (!TryGetInProgressDialogPresenter(dialogType, accessInformation.Identifier, out var dialogPresenter))
            {
                // Resolves the shared factory for view model type T, so each dialog type gets its
                // own factory.
                dialogPresenter = await Host.GetSharedExportedValue<SystemManagement.Software.View.RemoteSystemDialogPresenterFactory<T>>().CreateDialogPresenterAsync(accessInformation, options);
            }

            return dialogPresenter;
        }

        /// <summary>
        /// The presenter is cached before the modal opens so state queries see it while it shows.
        /// When the result is Cancelled and the dialog type can be hidden, the presenter stays
        /// cached, so the hidden dialog can be resumed. Any other result, including a null
        /// operation, removes and disposes it.
        /// </summary>
        private MultistageDialogOperation ShowSoftwareDialog(SystemManagement.Software.View.RemoteSystemDialogPresenter dialogPresenter)
        {
            AddInProgressDialogPresenter(dialogPresenter);
            var operation = dialogPresenter.ShowModal();

            if (operation?.State != MultistageDialogState.Cancelled || !DialogTypesThatCanBeHidden.Includes(dialogPresenter.DialogType))
            {
                RemoveInProgressDialogPresenter(dialogPresenter);
            }

            return operation;
        }

        private void AddInProgressDialogPresenter(SystemManagement.Software.View.RemoteSystemDialogPresenter dialogPresenter)
        {
            // The indexer overwrites any entry for the same pair, so re-showing a reused presenter
            // does not add a duplicate.
            _cache[ValueTuple.Create(dialogPresenter.DialogType, dialogPresenter.StateProvider.SystemIdentifier)] = dialogPresenter;
        }

        /// <summary>
        /// Only Succeeded and Failed count as complete; every other state returns false.
        /// </summary>
        private bool IsOperationComplete(SystemManagement.Software.View.RemoteSystemDialogPresenter dialogPresenter)
        {
            switch (dialogPresenter.StateProvider.Operation.State)
            {
                case MultistageDialogState.Succeeded:
                case MultistageDialogState.Failed:
                    return true;
                default:
                    return false;
            }
        }

        private void RemoveInProgressDialogPresenter(SystemManagement.Software.View.RemoteSystemDialogPresenter dialogPresenter)
        {
            // The entry is removed before disposal, so no query can return a disposed state
            // provider, and the next launch for this pair creates a new presenter.
            _cache.Remove(ValueTuple.Create(dialogPresenter.DialogType, dialogPresenter.StateProvider.SystemIdentifier));
            dialogPresenter.StateProvider.Dispose();
        }

        private bool TryGetInProgressDialogPresenter(RemoteSystemDialogTypes dialogType, RemoteSystemAccessIdentifier identifier, out SystemManagement.Software.View.RemoteSystemDialogPresenter dialogPresenter)
        {
            return _cache.TryGetValue(ValueTuple.Create(dialogType, identifier), out dialogPresenter);
        }

        #endregion
    }
} // namespace NationalInstruments.Remote.SystemDiagram.Design
