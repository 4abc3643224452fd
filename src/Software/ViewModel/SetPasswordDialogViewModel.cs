using NationalInstruments.SystemManagement;
using System;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Drives the standalone set-password dialog. DialogState moves from Set to Execute on success
    /// or to Failed on an operation error; an entry error leaves it in Set.
    /// </summary>
    internal sealed class SetPasswordDialogViewModel : DisposableNotifyPropertyChangedBase, IRemoteSystemDialogStateProvider
    {
        private readonly ISystemConfigurationSessionFactory _sessionFactory;
        private readonly IRemoteSystemAccessInformation _accessInformation;
        private readonly IApplicationIntegration _applicationIntegration;
        private readonly ISessionCreationInteractionStrategy _sessionStrategy;
        private readonly SetPasswordDialogOptions _options;
        private MultistageDialogState _dialogState;
        private bool _canExecute;

        #region Public Members

        public SetPasswordDialogViewModel(
            IRemoteSystemAccessInformation accessInformation,
            IApplicationIntegration applicationIntegration,
            ISystemConfigurationSessionFactory sessionFactory,
            ISessionCreationInteractionStrategy sessionStrategy,
            SetPasswordDialogOptions options)
        {
            _accessInformation = accessInformation;
            _applicationIntegration = applicationIntegration;
            _sessionFactory = sessionFactory;
            _sessionStrategy = sessionStrategy;
            _options = options;
            _canExecute = true;
            DialogState = MultistageDialogState.Set;
            SetPasswordCommand = new RelayCommandEx(OnSetPassword, CanSetPassword);
        }

        /// <summary>
        /// Gets the Dialog Title.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the SetPasswordCommandProperty
        /// </summary>
        public System.Windows.Input.ICommand SetPasswordCommand { get; }


        /// <summary>
        /// Async initializes the Dialog View Model.
        /// 
        /// This method uses IIntegrationThreadOperations and should be called from the integration thread.
        /// </summary>
        public async Task InitializeAsync()
        {
            ISystemConfigurationSession session = null;
            // When the old password is required, no session is opened here. SetPasswordViewModel
            // later opens an authenticated session using the old password the user enters.
            if (!_options.IncludeOldPassword)
            {
                // Opening the session first supplies the hostname and IP address for the title.
                session = await _sessionStrategy.CreateWithProgressAsync(_accessInformation, _sessionFactory);
                Title = string.Format(System.Globalization.CultureInfo.CurrentCulture, LocalizedStrings.SetPasswordDialog_TitleWithHostnameAndIPAddress, session.Hostname, session.IpAddress);
            }
            else
            {
                // No session exists at this point, so the title uses the first configured address.
                // This throws if Addresses is empty.
                Title = string.Format(System.Globalization.CultureInfo.CurrentCulture, LocalizedStrings.SetPasswordDialog_TitleWithOneAddress, _accessInformation.Addresses.First());
            }

            // The session may be null here, and that null is what makes TrySetPasswordAsync create
            // one.
            SessionManagementModel = new SessionManagementModel(session, _applicationIntegration, _accessInformation);
            SetPasswordViewModel = new SetPasswordViewModel(SessionManagementModel, _options, _sessionFactory);
        }

        /// <summary>
        /// The Model that is associated with the Set Password View.
        /// </summary>
        public SetPasswordViewModel SetPasswordViewModel { get; private set; }

        public SessionManagementModel SessionManagementModel { get; private set; }

        /// <summary>
        /// What operation the state is representing.
        /// </summary>
        public MultistageDialogOperation Operation => new MultistageDialogOperation(DialogState);

        /// <summary>
        /// What type of dialog this is.
        /// </summary>
        public RemoteSystemDialogTypes DialogType => RemoteSystemDialogTypes.SetPassword;

        /// <summary>
        /// Empty until InitializeAsync has created SessionManagementModel.
        /// </summary>
        public string SystemName => SessionManagementModel?.Hostname ?? string.Empty;

        /// <summary>
        /// The state of the current state machine.
        /// </summary>
        public MultistageDialogState DialogState
        {
            get => _dialogState;
            private set => SetPropertyValue(ref _dialogState, value);
        }

        public bool CanExecute
        {
            get => _canExecute;
            private set => SetPropertyValue(ref _canExecute, value);
        }

        public RemoteSystemAccessIdentifier SystemIdentifier => _accessInformation.Identifier;
        #endregion // Public Members

        #region Non-Public Members

        protected override void DisposeManagedResources()
        {
            // Disposes the session model, including a session created lazily during password
            // entry.
            SessionManagementModel?.Dispose();
            base.DisposeManagedResources();
        }

        private bool CanSetPassword(object parameter)
        {
            // This dereferences SetPasswordViewModel, so it requires InitializeAsync to have
            // completed.
            return CanExecute && !SetPasswordViewModel.HasErrors;
        }

        private void OnSetPassword(object parameter)
        {
            // The ICommand Execute method cannot await, so the task is deliberately not awaited.
            AsyncHelpers.IgnoreAwait(SetPasswordAsync(), nameof(OnSetPassword));
        }

        private async Task SetPasswordAsync()
        {
            bool result;
            // The busy state is released before DialogState changes, so CanExecute and the cursor
            // are restored even if the call throws.
            using (SetBusy())
            {
                result = await SetPasswordViewModel.TrySetPasswordAsync();
            }
            
            // An entry the user can correct, shown inline, keeps the dialog in Set; only a failed
            // operation moves it to Failed.
            DialogState = result ? MultistageDialogState.Execute
                : SetPasswordViewModel.OperationException == null ? MultistageDialogState.Set : MultistageDialogState.Failed;
        }

        /// <summary>
        /// Disabling CanExecute blocks re-entry while the operation runs. The returned disposable
        /// restores CanExecute and the cursor.
        /// </summary>
        private IDisposable SetBusy()
        {
            CanExecute = false;
            var mouseDisposable = PlatformMouse.SetMouseCursor(System.Windows.Input.Cursors.Wait);
            return new DisposeAction(() =>
            {
                CanExecute = true;
                mouseDisposable.Dispose();
            });
        }
        #endregion // Non-Public Members
    }
}
