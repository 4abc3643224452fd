using System;
using System.ComponentModel;
using NationalInstruments.Core;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// The standalone set-password dialog. It closes once the view model reaches Execute, that is
    /// once the target accepted the new password; a failure leaves it open for another try.
    /// </summary>
    internal partial class SetPasswordDialog : BaseWindow
    {
        public SetPasswordDialog(SetPasswordDialogViewModel viewModel)
        {
            DataContext = ViewModel = viewModel;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            InitializeComponent();
        }

        internal SetPasswordDialogViewModel ViewModel { get; }

        /// <inheritdoc />
        protected override void OnClosed(EventArgs e)
        {
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            base.OnClosed(e);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SetPasswordDialogViewModel.DialogState)
                && ViewModel.DialogState == MultistageDialogState.Execute)
            {
                DialogResult = true;
            }
        }
    }
}
