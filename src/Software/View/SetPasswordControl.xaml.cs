/*
 * Code-behind for a password-entry control; when the password box gains focus, it clears the view
 * model's password error indicators.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Interaction logic for SetPasswordControl.xaml
    /// </summary>
    internal partial class SetPasswordControl : Control
    {
        public SetPasswordControl()
        {
            InitializeComponent();
        }

        private void PasswordBoxControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // A null DataContext skips the reset, but any other non-SetPasswordViewModel context
            // makes the cast below throw, even in release builds.
            Debug.Assert(DataContext == null || DataContext is SetPasswordViewModel);
            var viewModel = (SetPasswordViewModel)DataContext;
            viewModel?.ResetPasswordErrorIndicators();
        }
    }
}
