/*
 * Runs the set-administrator-password step of the software dialog around a SetPasswordViewModel.
 * If the access information already holds a password, InitializeAsync tries it at once and, on
 * success, skips ahead to environment selection; otherwise the page initializes normally. Next and
 * Skip both lead to EnvironmentSelectionPageViewModel with different descriptions, and Back
 * returns to system image selection. Next is enabled only while the inner view model reports no
 * errors.
 */
using MessageBox = System.Windows.MessageBox;
using System;
using System.Threading.Tasks;
using NationalInstruments.Restricted.Remote.Resources;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class SetPasswordPageViewModel : BasePageViewModel
    {
        private readonly Model.SoftwareManagementModel _softwareManagementModel;

        public SetPasswordPageViewModel(IPageNavigator pageNavigator, Model.SoftwareManagementModel softwareManagementModel, string operationDescription)
            : base(pageNavigator, SoftwareDialogPage.SetAdministratorPassword, NationalInstruments.SystemDiagram.Design.MultistageDialogState.Set)
        {
            _softwareManagementModel = softwareManagementModel;
            OperationDescription = operationDescription;

            // With IncludeOldPassword false, OldPassword stays unset, and the two-argument
            // constructor leaves the session factory null.
            var options = new NationalInstruments.SystemDiagram.Design.SetPasswordDialogOptions { IncludeOldPassword = false };
            SetPasswordViewModel = new SetPasswordViewModel(_softwareManagementModel, options);
            SetPasswordViewModel.PropertyChanged += SetPasswordViewModel_PropertyChanged;
            NavigateNextCommand.Text = LocalizedStrings.Dialog_NextButton;
            // A fresh inner view model has no error state, so Next starts enabled.
            NavigateNextCommand.SetCanExecute(!SetPasswordViewModel.HasErrors, System.Windows.Visibility.Visible);
            NavigateBackCommand.SetCanExecute(true, System.Windows.Visibility.Visible);

            SkipCommand = new SoftwareDialogAsyncCommand(OnSkipAsync, LocalizedStrings.InstallDialog_SkipStep, System.Windows.Visibility.Visible, true);
        }

        public SetPasswordViewModel SetPasswordViewModel { get; }

        public SoftwareDialogAsyncCommand SkipCommand { get; }

        public override async Task InitializeAsync(bool showProgress)
        {
            // The stored password fills both entries so they match, and because it is non-empty it
            // cannot equal the unset old password.
            var password = _softwareManagementModel.AccessInformation?.Password;
            if (!string.IsNullOrEmpty(password))
            {
                SetPasswordViewModel.NewPassword = password;
                SetPasswordViewModel.ConfirmNewPassword = password;

                // On success, base initialization is skipped; on failure, the error state stays on
                // the inner view model and the page initializes as usual.
                if (await TrySetPasswordAsync())
                {
                    await NavigateToNextPageAsync(OperationDescription, SoftwareDialogPage.FormatProgress);
                    return;
                }
            }

            await base.InitializeAsync(showProgress);
        }

        protected override async Task OnNextAsync()
        {
            // A failure keeps the user on this page; a success hands the next page a success
            // message instead of OperationDescription.
            var setPasswordSucceeded = await TrySetPasswordAsync();
            if (setPasswordSucceeded)
            {
                var message = LocalizedStrings.InstallDialog_SetPasswordSuccess;
                await NavigateToNextPageAsync(message, SoftwareDialogPage.FormatProgress);
            }
        }

        private async Task<bool> TrySetPasswordAsync()
        {
            // Every command is disabled during the await so the user cannot navigate, close or
            // skip mid-change; afterwards Next follows HasErrors, which stays true until
            // ResetPasswordErrorIndicators runs.
            NavigateNextCommand.SetCanExecute(false, System.Windows.Visibility.Visible);
            NavigateBackCommand.SetCanExecute(false, System.Windows.Visibility.Visible);
            CloseCommand.SetCanExecute(false, System.Windows.Visibility.Visible);
            SkipCommand.SetCanExecute(false, System.Windows.Visibility.Visible);

            var result = await SetPasswordViewModel.TrySetPasswordAsync();

            NavigateNextCommand.SetCanExecute(!SetPasswordViewModel.HasErrors, System.Windows.Visibility.Visible);
            NavigateBackCommand.SetCanExecute(true, System.Windows.Visibility.Visible);
            CloseCommand.SetCanExecute(true, System.Windows.Visibility.Visible);
            SkipCommand.SetCanExecute(true, System.Windows.Visibility.Visible);

            return result;
        }

        private Task NavigateToNextPageAsync(string operationDescription, SoftwareDialogPage previousPage)
        {
            // previousPage is FormatProgress after a successful set and this page after a skip;
            // the handoff goes through InitializeAsync(true) rather than SetActiveViewModel.
            var nextViewModel = new EnvironmentSelectionPageViewModel(PageNavigator, _softwareManagementModel, operationDescription, previousPage);
            return nextViewModel.InitializeAsync(true);
        }

        protected override void OnBack()
        {
            var viewModel = new SystemImageSelectionPageViewModel(PageNavigator, _softwareManagementModel, SoftwareDialogPage.SetAdministratorPassword);
            viewModel.UpdateChoices();
            PageNavigator.SetActiveViewModel(viewModel);
        }

        private void SetPasswordViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The state and OperationException setters raise HasErrors, so Next tracks them.
            if (e.PropertyName == nameof(SetPasswordViewModel.HasErrors))
            {
                NavigateNextCommand.SetCanExecute(!SetPasswordViewModel.HasErrors, System.Windows.Visibility.Visible);
            }
        }

        private Task OnSkipAsync()
        {
            var message = LocalizedStrings.InstallDialog_SetPasswordSkipped;
            return NavigateToNextPageAsync(message, Page);
        }
    }
}
