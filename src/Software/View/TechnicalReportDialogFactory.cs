/*
 * Shared MEF part, so one instance serves every importer, that supplies the technical report
 * dialog for a remote system: CreateStateProviderAsync builds and initializes the view model, and
 * CreateDialog wraps a view model in a file operation dialog window.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    [Export(typeof(RemoteSystemDialogPresenterFactory<TechnicalReportViewModel>))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class TechnicalReportDialogFactory : RemoteSystemDialogPresenterFactory<TechnicalReportViewModel>
    {
        [ImportingConstructor]
        internal TechnicalReportDialogFactory(ICompositionHost host)
            : base(host)
        {
        }

        protected override BaseWindow CreateDialog(TechnicalReportViewModel viewModel)
        {
            return new SystemFileOperationDialog(viewModel);
        }

        protected override async Task<TechnicalReportViewModel> CreateStateProviderAsync(IRemoteSystemAccessInformation accessInformation, IQueryService options)
        {
            IApplicationIntegration softwareApplicationIntegration = Host.GetSharedExportedValue<IApplicationIntegration>();

            // Host, SessionFactory and SessionStrategy come from the base factory, so the view
            // model shares its session settings.
            TechnicalReportViewModel viewModel = new TechnicalReportViewModel(accessInformation, softwareApplicationIntegration, SessionFactory, SessionStrategy);
            // Awaited before returning so the view model is fully initialized by the time the
            // factory hands it on.
            await viewModel.InitializeAsync();
            return viewModel;
        }
    }
}
