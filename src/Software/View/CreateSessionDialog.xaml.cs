using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.FuseControls;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Interaction logic for CreateSessionDialog.xaml
    /// </summary>
    internal partial class CreateSessionDialog : DialogBase
    {
        /// <summary>
        /// Instantiates this dialog with the given view model.
        /// </summary>
        public CreateSessionDialog(CreateSessionViewModel viewModel)
        {
            // The handlers are subscribed before InitializeComponent so events raised during
            // loading are not missed.
            DataContext = ViewModel = viewModel;
            ViewModel.CloseRequested += OnCloseRequested;
            ViewModel.IncorrectPasswordSubmitted += OnIncorrectPasswordSubmitted;
            InitializeComponent();
        }

        /// <summary>
        /// The view model for this instance.
        /// </summary>
        internal CreateSessionViewModel ViewModel { get; }

        /// <inheritdoc />
        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancel the session creation request, but allow for a future close.
            // This is to allow the dialog to remain open after workflows like
            // enable/disable BWF which need to show the dialog after this
            // session creation dialog closes. It is recommended that whenever
            // overriding the OnClosing event that you call into the base method.
            base.OnClosing(e);
            // Unless AllowClose is set, a close cancels the pending session request and keeps the
            // window open.
            if (!e.Cancel && !AllowClose)
            {
                ViewModel.Cancel();
                e.Cancel = true;
            }
        }

        /// <inheritdoc />
        protected override void OnClosed(System.EventArgs e)
        {
            // Only CloseRequested is unsubscribed here; IncorrectPasswordSubmitted stays attached.
            ViewModel.CloseRequested -= OnCloseRequested;
            base.OnClosed(e);
        }

        private void OnCloseRequested(object sender, BooleanResultEventArgs e)
        {
            // Setting DialogResult closes the dialog, which runs OnClosing again; AllowClose lets
            // that close through instead of cancelling it.
            AllowClose = true;
            DialogResult = e.Result;
        }

        private void OnIncorrectPasswordSubmitted(object sender, System.EventArgs e)
        {
            FocusPassword();
        }

        private void PasswordBox_Loaded(object sender, RoutedEventArgs e)
        {
            FocusPassword();
        }

        private void FocusPassword()
        {
            // Focus moves to the first focusable element, expected to be the password entry from
            // the password template.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            var focusedElement = Keyboard.FocusedElement;
            if (focusedElement is PasswordBox passwordBox)
            {
                passwordBox.SelectAll();
            }
            else if (ViewModel.RevealPassword
                && focusedElement is FuseShellTextBox fuseShellTextBox)
            {
                fuseShellTextBox.SelectAll();
            }
        }
    }
}
