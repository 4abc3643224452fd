using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Opens the sessions of the remote-system dialogs: with the cached password when the target
    /// accepts it, otherwise through the log-in dialog, which asks for the password until the
    /// target accepts one or the user cancels.
    /// </summary>
    [Export(typeof(ISessionCreationInteractionStrategy))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class SessionCreationInteractionStrategy : ISessionCreationInteractionStrategy
    {
        /// <inheritdoc />
        public async Task<ISystemConfigurationSession> CreateWithProgressAsync(IRemoteSystemAccessInformation accessInformation, ISystemConfigurationSessionFactory sessionFactory)
        {
            using (var viewModel = new CreateSessionViewModel(accessInformation, sessionFactory))
            {
                await viewModel.ConnectAsync();
                if (viewModel.Session == null)
                {
                    ShowDialog(viewModel);
                }

                // Closing the dialog without a session ends with the error it showed, or as
                // cancelled.
                return viewModel.Session ?? throw (Exception)viewModel.Error ?? new OperationCanceledException();
            }
        }

        /// <summary>
        /// Shows the log-in dialog modally over the view model.
        /// </summary>
        protected virtual void ShowDialog(CreateSessionViewModel viewModel)
        {
            new CreateSessionDialog(viewModel).ShowModal();
        }
    }
}
