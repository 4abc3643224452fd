/*
 * Holds the old, new and confirmed password entries for a set-password view and performs the
 * change through a SessionManagementModel. TrySetPasswordAsync checks the entries locally, opens
 * an authenticated session with the old password when the model has none, and then changes the
 * administrator password. Entry problems set OldPasswordState or NewPasswordsState to the error
 * marker and replace Message, while other SystemConfigurationExceptions go into
 * OperationException; each of these setters raises a HasErrors change so bound commands can
 * re-evaluate. A new attempt does not clear the indicators; only ResetPasswordErrorIndicators
 * does.
 */
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using System;
using System.Threading.Tasks;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Core;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class SetPasswordViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// HasErrors recognizes only this exact marker; ResetPasswordErrorIndicators sets the
        /// states to an empty string instead.
        /// </summary>
        private const string ErrorState = "Error";
        /// <summary>
        /// Compared with the session-creation exception's ErrorCode cast to int; a match is shown
        /// as an incorrect old password rather than being stored in OperationException.
        /// </summary>
        private const int PasswordNotValidErrorCode = -2147220598;

        private readonly ISystemConfigurationSessionFactory _sessionFactory;
        private readonly SessionManagementModel _sessionManagementModel;

        private string _message;
        private string _oldPassword;
        private string _oldPasswordState;
        private string _newPassword;
        private string _confirmNewPassword;
        private string _newPasswordsState;
        private bool _revealPasswords;
        private SystemConfigurationException _operationException;

        /// <summary>
        /// Leaves the session factory null; SetPasswordPageViewModel uses this form.
        /// </summary>
        public SetPasswordViewModel(SessionManagementModel sessionManagementModel, SetPasswordDialogOptions options)
            : this(sessionManagementModel, options, null)
        {
        }

        public SetPasswordViewModel(SessionManagementModel sessionManagementModel, SetPasswordDialogOptions options, ISystemConfigurationSessionFactory sessionFactory)
        {
            _sessionManagementModel = sessionManagementModel;
            _sessionFactory = sessionFactory;
            IncludeOldPassword = options.IncludeOldPassword;
            // The starting Message depends only on IncludeOldPassword; ValidateInputs and
            // TryInitializeSessionAsync later replace it with error text.
            Message = IncludeOldPassword ? LocalizedStrings.SetPasswordDialog_UpdateAdminPassword : LocalizedStrings.SetPasswordDialog_RecommendSetAdminPassword;
        }
        
        public string Message
        {
            get => _message;
            private set => SetPropertyValue(ref _message, value);
        }

        public string OldPassword
        {
            get => _oldPassword;
            set => SetPropertyValue(ref _oldPassword, value);
        }

        public bool IncludeOldPassword { get; }

        /// <summary>
        /// HasErrors is computed from this state, so its change is raised here as well; the same
        /// holds for NewPasswordsState and OperationException.
        /// </summary>
        public string OldPasswordState
        {
            get => _oldPasswordState;
            private set
            {
                SetPropertyValue(ref _oldPasswordState, value);
                NotifyPropertyChanged(nameof(HasErrors));
            }
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetPropertyValue(ref _newPassword, value);
        }

        public string ConfirmNewPassword
        {
            get => _confirmNewPassword;
            set => SetPropertyValue(ref _confirmNewPassword, value);
        }

        public string NewPasswordsState
        {
            get => _newPasswordsState;
            private set
            {
                SetPropertyValue(ref _newPasswordsState, value);
                NotifyPropertyChanged(nameof(HasErrors));
            }
        }

        public bool RevealPasswords
        {
            get => _revealPasswords;
            set => SetPropertyValue(ref _revealPasswords, value);
        }

        public int MaxPasswordLength => 511;

        public SystemConfigurationException OperationException
        {
            get => _operationException;
            private set
            {
                SetPropertyValue(ref _operationException, value);
                NotifyPropertyChanged(nameof(HasErrors));
            }
        }

        /// <summary>
        /// An OperationException counts until ResetPasswordErrorIndicators clears it for the next
        /// try.
        /// </summary>
        public bool HasErrors => OldPasswordState == ErrorState || NewPasswordsState == ErrorState || OperationException != null;

        /// <summary>
        /// Clears all three inputs to HasErrors. TrySetPasswordAsync does not call it, so errors
        /// from a previous attempt persist until a caller does.
        /// </summary>
        public void ResetPasswordErrorIndicators()
        {
            OldPasswordState = string.Empty;
            NewPasswordsState = string.Empty;
            OperationException = null;
        }

        /// <summary>
        /// The steps run in order and stop at the first failure: local validation, then session
        /// creation with OldPassword when the model has no session, then the password change. Only
        /// the last two can set OperationException.
        /// </summary>
        public async Task<bool> TrySetPasswordAsync()
        {
            if (!ValidateInputs())
            {
                return false;
            }

            if (_sessionManagementModel.Session == null)
            {
                var initializeSessionSucceeded = await TryInitializeSessionAsync();
                if (!initializeSessionSucceeded)
                {
                    return false;
                }
            }

            return await TryChangeAdministratorPasswordAsync();
        }

        /// <summary>
        /// Example: new 'a' with confirm 'b' marks the new pair and shows the mismatch message;
        /// old, new and confirm all 'x' (or all left null) marks both states and shows the
        /// same-password message. Because the second test requires new to equal confirm, the two
        /// errors never occur together. States are set here but never cleared.
        /// </summary>
        private bool ValidateInputs()
        {
            var errorMessage = string.Empty;
            if (NewPassword != ConfirmNewPassword)
            {
                NewPasswordsState = ErrorState;
                errorMessage = LocalizedStrings.SetPasswordDialog_MismatchedPasswordsError;
            }

            if (OldPassword == NewPassword && OldPassword == ConfirmNewPassword)
            {
                OldPasswordState = ErrorState;
                NewPasswordsState = ErrorState;
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = LocalizedStrings.SetPasswordDialog_NewAndOldPasswordsSameError;
                }
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                Message = errorMessage;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only SystemConfigurationException is caught; the invalid-password code becomes an inline
        /// old-password error, and any other code becomes OperationException.
        /// </summary>
        private async Task<bool> TryInitializeSessionAsync()
        {
            try
            {
                await _sessionManagementModel.CreateAuthenticatedSessionAsync(_sessionFactory, OldPassword);
                return true;
            }
            catch (SystemConfigurationException ex)
            {
                if ((int)ex.ErrorCode == PasswordNotValidErrorCode)
                {
                    OldPasswordState = ErrorState;
                    Message = LocalizedStrings.SetPasswordDialog_IncorrectPasswordError;
                }
                else
                {
                    HandleError(ex);
                }

                return false;
            }
        }

        /// <summary>
        /// A failure here always lands in OperationException, which moves
        /// SetPasswordDialogViewModel to Failed rather than Set.
        /// </summary>
        private async Task<bool> TryChangeAdministratorPasswordAsync()
        {
            try
            {
                await _sessionManagementModel.ChangeAdministratorPasswordAsync(NewPassword);
                return true;
            }
            catch (SystemConfigurationException ex)
            {
                HandleError(ex);
                return false;
            }
        }

        private void HandleError(SystemConfigurationException exception)
        {
            OperationException = exception;
        }
    }
}
