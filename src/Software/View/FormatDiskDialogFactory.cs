/*
 * Exported through MEF as the presenter factory for the format disk view model, and non-shared, so
 * every import gets a separate instance. It creates that view model from the dialog's access
 * information, integration, registry and help provider, plus the session factory and session
 * strategy that the base class exposes.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Composition;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    // This class handles creating and initializing the Format Disk wizard.
    [Export(typeof(RemoteSystemDialogPresenterFactory<FormatDiskDialogViewModel>))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class FormatDiskDialogFactory : SoftwareDialogFactory<FormatDiskDialogViewModel>
    {
        /// <summary>
        /// MEF calls this constructor and hands it the composition host that the base class reads
        /// its services from.
        /// </summary>
        [ImportingConstructor]
        internal FormatDiskDialogFactory(ICompositionHost host)
            : base(host)
        {
        }

        protected override FormatDiskDialogViewModel CreateViewModel(IRemoteSystemAccessInformation accessInformation, IApplicationIntegration integration, IRegistry registry, IHelpTopicProvider helpTopicProvider) =>
            new FormatDiskDialogViewModel(accessInformation, integration, SessionFactory, SessionStrategy, registry, helpTopicProvider);
    }
}
