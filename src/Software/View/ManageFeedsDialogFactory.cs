/*
 * Builds the Manage Feeds dialog for a remote system. CreateStateProviderAsync takes the host's
 * shared application integration and the inherited SessionFactory and SessionStrategy, builds the
 * view model from them and the access information, and awaits its initialization. CreateDialog
 * wraps a given view model in a ManageFeedsDialog window. The factory is exported under the
 * generic presenter-factory contract, and it is non-shared, so each import gets a fresh instance.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    // This class handles creating and initializing the Manage Feeds dialog.
    [Export(typeof(RemoteSystemDialogPresenterFactory<ManageFeedsDialogViewModel>))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ManageFeedsDialogFactory : RemoteSystemDialogPresenterFactory<ManageFeedsDialogViewModel>
    {
        [ImportingConstructor]
        internal ManageFeedsDialogFactory(ICompositionHost host)
            : base(host)
        {
        }

        protected override BaseWindow CreateDialog(ManageFeedsDialogViewModel viewModel) =>
             new ManageFeedsDialog(viewModel);

        protected override async Task<ManageFeedsDialogViewModel> CreateStateProviderAsync(IRemoteSystemAccessInformation accessInformation, IQueryService options)
        {
            // GetSharedExportedValue hands back the host's shared export, not a new integration
            // object for this dialog.
            IApplicationIntegration integration = Host.GetSharedExportedValue<IApplicationIntegration>();
            ManageFeedsDialogViewModel viewModel = new(accessInformation, integration,
                SessionFactory, SessionStrategy);

            // Awaiting here means the caller gets a view model whose asynchronous setup has
            // finished, and any exception from InitializeAsync surfaces through the returned task.
            await viewModel.InitializeAsync();

            return viewModel;
        }
    }
}
