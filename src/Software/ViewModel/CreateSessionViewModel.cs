using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using NationalInstruments.Core;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Drives the log-in dialog: connects with the cached password and, when the target rejects
    /// it, takes a typed password and tries again until the target accepts one or the user
    /// cancels. An accepted password is cached in the access information.
    /// </summary>
    internal sealed class CreateSessionViewModel : DisposableNotifyPropertyChangedBase
    {
        /// <summary>
        /// Error codes with which the target rejects the credentials.
        /// </summary>
        private const int PasswordNotValidErrorCode = -2147220598;
        private const int AccessDeniedErrorCode = -2147220611;

        private readonly IRemoteSystemAccessInformation _accessInformation;
        private readonly ISystemConfigurationSessionFactory _sessionFactory;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private CreateSessionState _state;
        private string _password = string.Empty;
        private bool _revealPassword;

        public CreateSessionViewModel(IRemoteSystemAccessInformation accessInformation, ISystemConfigurationSessionFactory sessionFactory)
        {
            _accessInformation = accessInformation;
            _sessionFactory = sessionFactory;
            SubmitPasswordCommand = new RelayCommand(
                _ => SubmitPasswordAsync().IgnoreAwait(nameof(SubmitPasswordCommand)),
                _ => State == CreateSessionState.PasswordRequired || State == CreateSessionState.IncorrectPassword);
        }

        /// <summary>
        /// Raised when the dialog should close; the result tells whether a session was created.
        /// </summary>
        public event EventHandler<BooleanResultEventArgs> CloseRequested;

        /// <summary>
        /// Raised when the target rejected a typed password.
        /// </summary>
        public event EventHandler IncorrectPasswordSubmitted;

        /// <summary>
        /// Where the log-in stands.
        /// </summary>
        public CreateSessionState State
        {
            get => _state;
            private set
            {
                if (SetPropertyValue(ref _state, value))
                {
                    NotifyPropertyChanged(nameof(Message));
                }
            }
        }

        /// <summary>
        /// The text shown for the current state.
        /// </summary>
        public string Message
        {
            get
            {
                switch (State)
                {
                    case CreateSessionState.Connecting:
                        return LocalizedStrings.CreateSessionDialog_ConnectingToTarget;
                    case CreateSessionState.ConfirmingPassword:
                        return LocalizedStrings.CreateSessionDialog_ConfirmingPassword;
                    case CreateSessionState.PasswordRequired:
                        return LocalizedStrings.CreateSessionDialog_EnterPasswordPrompt;
                    case CreateSessionState.IncorrectPassword:
                        return LocalizedStrings.CreateSessionDialog_IncorrectPasswordPrompt;
                    case CreateSessionState.Error:
                        return LocalizedStrings.CreateSessionDialog_ConnectionFailed + "\n\n" + Error?.FormatUserVisibleMessage();
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The password the user typed.
        /// </summary>
        public string Password
        {
            get => _password;
            set => SetPropertyValue(ref _password, value);
        }

        /// <summary>
        /// Whether the password is shown as plain text.
        /// </summary>
        public bool RevealPassword
        {
            get => _revealPassword;
            set => SetPropertyValue(ref _revealPassword, value);
        }

        /// <summary>
        /// Tries the typed password.
        /// </summary>
        public ICommand SubmitPasswordCommand { get; }

        /// <summary>
        /// The session, once the target accepted the password.
        /// </summary>
        public ISystemConfigurationSession Session { get; private set; }

        /// <summary>
        /// The error that ended the log-in, other than a rejected password.
        /// </summary>
        public SystemConfigurationException Error { get; private set; }

        /// <summary>
        /// Connects with the password cached in the access information.
        /// </summary>
        public Task ConnectAsync()
        {
            State = CreateSessionState.Connecting;
            return TryCreateSessionAsync(
                () => _sessionFactory.CreateSystemSessionAsync(_accessInformation, _cancellation.Token),
                CreateSessionState.PasswordRequired);
        }

        /// <summary>
        /// Connects with the typed password; the target's acceptance caches it.
        /// </summary>
        public async Task SubmitPasswordAsync()
        {
            State = CreateSessionState.ConfirmingPassword;
            await TryCreateSessionAsync(
                () => _sessionFactory.CreateSessionAndUpdateAccessPasswordAsync(_accessInformation, Password, _cancellation.Token),
                CreateSessionState.IncorrectPassword);
            if (State == CreateSessionState.IncorrectPassword)
            {
                IncorrectPasswordSubmitted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Cancels the log-in. A pending attempt closes the dialog when it ends; otherwise the
        /// dialog is asked to close once the current event has returned.
        /// </summary>
        public void Cancel()
        {
            _cancellation.Cancel();
            if (State != CreateSessionState.Connecting && State != CreateSessionState.ConfirmingPassword)
            {
                RequestCloseAsync(false).IgnoreAwait(nameof(Cancel));
            }
        }

        protected override void DisposeManagedResources()
        {
            _cancellation.Dispose();
            base.DisposeManagedResources();
        }

        private async Task TryCreateSessionAsync(Func<Task<ISystemConfigurationSession>> createSessionAsync, CreateSessionState passwordRejectedState)
        {
            try
            {
                Session = await createSessionAsync();
                await RequestCloseAsync(true);
            }
            catch (SystemConfigurationException e) when ((int)e.ErrorCode == PasswordNotValidErrorCode || (int)e.ErrorCode == AccessDeniedErrorCode)
            {
                State = passwordRejectedState;
            }
            catch (SystemConfigurationException e)
            {
                Error = e;
                State = CreateSessionState.Error;
            }
            catch (OperationCanceledException)
            {
                await RequestCloseAsync(false);
            }
        }

        private async Task RequestCloseAsync(bool result)
        {
            // The dialog may be closing when this is asked for; a window cannot be closed again
            // from its own Closing event.
            await Task.Yield();
            CloseRequested?.Invoke(this, new BooleanResultEventArgs(result));
        }
    }
}
