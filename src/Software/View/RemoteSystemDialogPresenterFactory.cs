using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Creates the state provider of one kind of remote-system dialog and the presenter that shows
    /// it. Each kind exports one factory; the launcher finds it by the state provider's type.
    /// </summary>
    /// <typeparam name="T">The state provider (view model) of the dialog.</typeparam>
    internal abstract class RemoteSystemDialogPresenterFactory<T> where T : IRemoteSystemDialogStateProvider
    {
        protected RemoteSystemDialogPresenterFactory(ICompositionHost host)
        {
            Host = host;
        }

        /// <summary>
        /// The composition host the factory takes its services from.
        /// </summary>
        public ICompositionHost Host { get; }

        /// <summary>
        /// Creates the System Configuration sessions the dialogs use.
        /// </summary>
        public ISystemConfigurationSessionFactory SessionFactory => Host.GetSharedExportedValue<ISystemConfigurationSessionFactory>();

        /// <summary>
        /// Opens those sessions, asking the user for a password when needed.
        /// </summary>
        public ISessionCreationInteractionStrategy SessionStrategy => Host.GetSharedExportedValue<ISessionCreationInteractionStrategy>();

        /// <summary>
        /// Creates the state provider and a presenter over it.
        /// </summary>
        /// <param name="accessInformation">The system the dialog works on.</param>
        /// <param name="options">The dialog's options; null when the dialog takes none.</param>
        public async Task<RemoteSystemDialogPresenter> CreateDialogPresenterAsync(IRemoteSystemAccessInformation accessInformation, IQueryService options)
        {
            var stateProvider = await CreateStateProviderAsync(accessInformation, options);
            return new RemoteSystemDialogPresenter(stateProvider, () => CreateDialog(stateProvider).ShowModal());
        }

        /// <summary>
        /// Creates a new window over the state provider.
        /// </summary>
        protected abstract BaseWindow CreateDialog(T stateProvider);

        /// <summary>
        /// Creates and initializes the state provider.
        /// </summary>
        protected abstract Task<T> CreateStateProviderAsync(IRemoteSystemAccessInformation accessInformation, IQueryService options);
    }
}
