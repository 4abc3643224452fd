using System;
using System.ComponentModel;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// The window of the Manage Software, Format Disk and Firmware Update wizards: the active page,
    /// or the progress, with the page's command buttons. A new window is made each time a hidden
    /// wizard is shown again.
    /// </summary>
    internal partial class SoftwareDialog : DialogBase
    {
        private bool _closeRequested;

        public SoftwareDialog(ManageSoftwareDialogViewModel viewModel)
        {
            DataContext = ViewModel = viewModel;
            ViewModel.CloseRequested += OnCloseRequested;
            InitializeComponent();
        }

        internal ManageSoftwareDialogViewModel ViewModel { get; }

        /// <summary>
        /// A close the wizard did not ask for goes through the wizard: a progress that allows it is
        /// hidden, a page closes through its Close command, and anything else keeps the window open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (_closeRequested)
            {
                return;
            }

            e.Cancel = true;
            var command = ViewModel.IsShowingProgress
                ? (ViewModel.CanHideDialog ? ViewModel.HideCommand : null)
                : ViewModel.ActivePage?.CloseCommand;
            command?.Execute();
        }

        protected override void OnClosed(EventArgs e)
        {
            ViewModel.CloseRequested -= OnCloseRequested;
            base.OnClosed(e);
        }

        private void OnCloseRequested(object sender, EventArgs e)
        {
            _closeRequested = true;
            Close();
        }
    }
}
