/*
 * Exported through MEF as the presenter factory for the firmware update view model. Because it is
 * non-shared, each import gets its own instance. It builds that view model from the dialog's
 * access information, integration, registry and help provider, together with the session factory
 * and session strategy that the base class exposes.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Composition;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    // This class handles creating and initializing the Firmware Update wizard.
    [Export(typeof(RemoteSystemDialogPresenterFactory<FirmwareUpdateDialogViewModel>))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class FirmwareUpdateDialogFactory : SoftwareDialogFactory<FirmwareUpdateDialogViewModel>
    {
        /// <summary>
        /// MEF builds the factory through this constructor and passes in the composition host that
        /// the base class takes its services from.
        /// </summary>
        [ImportingConstructor]
        internal FirmwareUpdateDialogFactory(ICompositionHost host)
            : base(host)
        {
        }

        protected override FirmwareUpdateDialogViewModel CreateViewModel(IRemoteSystemAccessInformation accessInformation, IApplicationIntegration integration, IRegistry registry, IHelpTopicProvider helpTopicProvider) =>
            new FirmwareUpdateDialogViewModel(accessInformation, integration, SessionFactory, SessionStrategy, registry, helpTopicProvider);
    }
}
