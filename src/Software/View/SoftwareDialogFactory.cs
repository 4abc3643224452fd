/*
 * Builds a software wizard for a remote system. CreateStateProviderAsync makes the view model
 * through the subclass's CreateViewModel, giving it the access information, the host's shared
 * application integration and registry, and a new WebHelpTopicProvider over the host, then awaits
 * its initialization. CreateDialog wraps a view model in a SoftwareDialog window.
 */
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Creates a software wizard (Manage Software, Format Disk, Firmware Update): its view model,
    /// opened on the system, and the wizard window over it.
    /// </summary>
    internal abstract class SoftwareDialogFactory<T> : RemoteSystemDialogPresenterFactory<T>
        where T : ManageSoftwareDialogViewModel
    {
        protected SoftwareDialogFactory(ICompositionHost host)
            : base(host)
        {
        }

        protected override BaseWindow CreateDialog(T viewModel) => new SoftwareDialog(viewModel);

        protected override async Task<T> CreateStateProviderAsync(IRemoteSystemAccessInformation accessInformation, IQueryService options)
        {
            // Each call builds a new help-topic provider, while the integration and registry are
            // the host's shared exports.
            T viewModel = CreateViewModel(
                accessInformation,
                Host.GetSharedExportedValue<IApplicationIntegration>(),
                Host.GetSharedExportedValue<IRegistry>(),
                new WebHelpTopicProvider(Host));
            // The view model is returned only after InitializeAsync completes, so a failure there
            // faults this task and no view model is handed back.
            await viewModel.InitializeAsync();
            return viewModel;
        }

        protected abstract T CreateViewModel(IRemoteSystemAccessInformation accessInformation, IApplicationIntegration integration, IRegistry registry, IHelpTopicProvider helpTopicProvider);
    }
}
