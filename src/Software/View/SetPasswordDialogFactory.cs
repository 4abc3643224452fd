/*
 * Builds the Set Password dialog for a remote system. CreateStateProviderAsync reads the
 * SetPasswordDialogOptions from the options query service and takes the host's shared application
 * integration. It builds the view model from these, the access information and the inherited
 * SessionFactory and SessionStrategy, then awaits its initialization before returning it.
 * CreateDialog wraps a given view model in a SetPasswordDialog window. Each import gets a new
 * factory because the part is non-shared.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    // This class handles creating and initializing the Set Password dialog.
    [Export(typeof(RemoteSystemDialogPresenterFactory<SetPasswordDialogViewModel>))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class SetPasswordDialogFactory : RemoteSystemDialogPresenterFactory<SetPasswordDialogViewModel>
    {
        [ImportingConstructor]
        internal SetPasswordDialogFactory(ICompositionHost host)
            : base(host)
        {
        }

        protected override BaseWindow CreateDialog(SetPasswordDialogViewModel viewModel) =>
             new SetPasswordDialog(viewModel);

        protected override async Task<SetPasswordDialogViewModel> CreateStateProviderAsync(IRemoteSystemAccessInformation accessInformation, IQueryService options)
        {
            // First() throws when the query yields no SetPasswordDialogOptions, so callers must
            // supply them; when several are present, only the first is used.
            var dialogOptions = options.QueryService<SetPasswordDialogOptions>().First();
            IApplicationIntegration integration = Host.GetSharedExportedValue<IApplicationIntegration>();
            SetPasswordDialogViewModel viewModel = new(accessInformation, integration,
                SessionFactory, SessionStrategy, dialogOptions);

            // Initialization completes before the view model is returned, and its exceptions flow
            // out through this task.
            await viewModel.InitializeAsync();

            return viewModel;
        }
    }
}
