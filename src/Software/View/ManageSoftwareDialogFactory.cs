/*
 * Exported through MEF as the presenter factory for the manage software view model. Because it is
 * non-shared, each import gets a new instance. It constructs that view model from the dialog's
 * access information, integration, registry and help provider, along with the session factory and
 * session strategy that the base class exposes.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Composition;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    // This class handles creating and initializing the Manage Software wizard.
    [Export(typeof(RemoteSystemDialogPresenterFactory<ManageSoftwareDialogViewModel>))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ManageSoftwareDialogFactory : SoftwareDialogFactory<ManageSoftwareDialogViewModel>
    {
        /// <summary>
        /// MEF builds the factory through this constructor, supplying the composition host that the
        /// base class takes its services from.
        /// </summary>
        [ImportingConstructor]
        internal ManageSoftwareDialogFactory(ICompositionHost host)
            : base(host)
        {
        }

        protected override ManageSoftwareDialogViewModel CreateViewModel(IRemoteSystemAccessInformation accessInformation, IApplicationIntegration integration, IRegistry registry, IHelpTopicProvider helpTopicProvider) =>
            new ManageSoftwareDialogViewModel(accessInformation, integration, SessionFactory, SessionStrategy, registry, helpTopicProvider);
    }
}
